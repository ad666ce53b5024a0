/*
 * Maps a ProfileInit to its request form, sending the preset type as its integer value and the
 * Enabled flag as 1 or 0 in analytic.
 */
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Models
{
    public static class ProfileInitEx
    {
        public static RequestProfileInit Convert(this ProfileInit self)
        {
            return new RequestProfileInit
            {
                id = self.Id,
                profile_type = (int) self.PresetType,
                profile_name = self.Name,
                analytic = self.Enabled ? 1 : 0
            };
        }
    }
}
