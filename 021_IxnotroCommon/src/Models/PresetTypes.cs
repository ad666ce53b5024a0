using System;

namespace Ixnotro.Common.Models
{
    /// <summary>
    /// Type preset
    /// </summary>
    [Serializable]
    public enum PresetTypes
    {
        /// <summary>
        /// Unknown is 10, set apart from the consecutive preset values.
        /// </summary>
        VaPreset = 0,
        AiPreset = 1,
        FacePreset = 2,
        AiPeoplePreset = 3,
        Unknown = 10
    }
}
