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
        Unknown = 10,

        // Names the analytics module uses: a classic (non-AI) preset, with its full calibration
        // mode, and the AI detector model types.
        None = VaPreset,
        FullMode = VaPreset,
        Vehicle = AiPreset,
        Person = AiPeoplePreset,
        Body = 4,
        // A preset drawn at the frame resolution rather than the display resolution.
        Master = 5
    }
}
