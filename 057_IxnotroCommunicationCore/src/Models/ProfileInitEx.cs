/*
 * Converts a ProfileInit into a RequestProfileInit, casting PresetType to int and writing Enabled
 * as 1 for true or 0 for false.
 */
using Ixnotro.Communication.Common.Types;


namespace Ixnotro.Communication.Core.Models
{
	public static class ProfileInitEx
	{
		public static RequestProfileInit Convert(this ProfileInit self)
		{
			return new RequestProfileInit
			{
				id = self.Id,
				profile_type = (int)self.PresetType,
				profile_name = self.Name,
				analytic = self.Enabled ? 1 : 0
			};
		}
	}
}
