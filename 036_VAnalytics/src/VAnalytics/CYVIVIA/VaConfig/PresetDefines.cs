/*
 * Static catalog of named analytics presets that maps each name to an orientation, a display
 * order, a file name and a canonical name, and marks some names as hidden. The lookups fall back
 * on unknown names: orientation becomes NotSpecified, order becomes NoOrder (99), file name
 * becomes an empty string, and the name comes back unchanged. The four hidden presets are
 * synonyms: they resolve to TopCameraPreset, or in one case to TopCameraLowSenPreset, for both
 * name and file.
 */
using System.Collections.Generic;
using System.Linq;
using Ixnotro.Common.Models;

namespace VAnalytics.CYVIVIA.VaConfig
{
    public static class PresetDefines
    {
        /// <summary>
        /// Sentinel order for names that are not in OrderMap; it is larger than every order listed
        /// there (0 to 13).
        /// </summary>
        public const int NoOrder = 99;
        public const string AiUniversalPreset = "AiUniversalPreset";
        /// <summary>
        /// The stored value differs from the identifier; the lookups compare by value, so
        /// "AiOverheadPreset" is the string that matches.
        /// </summary>
        public const string AiPeopleOverheadPreset = "AiOverheadPreset";
        public const string AiPeopleTiltedPreset = "AiPeopleTiltedPreset";
        public const string FaceDetectionPreset = "FaceDetectionPreset";
        public const string DefaultPreset = "DefaultPreset";
        public const string TopCameraPreset = "TopCameraPreset";
        public const string TopCameraLowSenPreset = "TopCameraLowSenPreset";
        public const string TopCameraHighSenPreset = "TopCameraHighSenPreset";
        public const string TopCameraQueuePreset = "TopCameraQueuePreset";
        public const string AngeCameraHighSenPreset = "AngeCameraHighSenPreset";
        public const string AngeCameraLowSenPreset = "AngeCameraLowSenPreset";
        public const string OverheadVeryLoSen = "OverheadVeryLoSen";
        public const string OverheadStaticTrackerLoSen = "OverheadStaticTrackerLoSen";
        public const string TopCameraCorrTrackerPreset = "TopCameraCorrTrackerPreset";

        /// <summary>
        /// Every one of the 14 preset names has an entry here, so NotSpecified is returned only for
        /// names outside this catalog.
        /// </summary>
        private static IReadOnlyDictionary<string, PresetOrientations> OrientationMap { get; } =
            new Dictionary<string, PresetOrientations>
            {
                {AiUniversalPreset, PresetOrientations.NotDirected},
                {AiPeopleOverheadPreset, PresetOrientations.TopdownOnly},
                {AiPeopleTiltedPreset, PresetOrientations.NotDirected},
                {FaceDetectionPreset, PresetOrientations.NotDirected},
                {DefaultPreset, PresetOrientations.NotDirected},
                {TopCameraPreset, PresetOrientations.TopdownOnly},
                {TopCameraLowSenPreset, PresetOrientations.TopdownOnly},
                {TopCameraHighSenPreset, PresetOrientations.TopdownOnly},
                {AngeCameraHighSenPreset, PresetOrientations.NotDirected},
                {AngeCameraLowSenPreset, PresetOrientations.NotDirected},
                {OverheadStaticTrackerLoSen, PresetOrientations.TopdownOnly},
                {TopCameraCorrTrackerPreset, PresetOrientations.TopdownOnly },
                {TopCameraQueuePreset, PresetOrientations.TopdownOnly },
                {OverheadVeryLoSen, PresetOrientations.TopdownOnly }
            };

        private static IReadOnlyDictionary<string, int> OrderMap { get; } = new Dictionary<string, int>
        {
            {AiUniversalPreset, 0},
            {AiPeopleOverheadPreset, 1},
            {AiPeopleTiltedPreset, 2},
            {FaceDetectionPreset, 3},
            {DefaultPreset, 4},
            {TopCameraPreset, 5},
            {TopCameraLowSenPreset, 6},
            {TopCameraHighSenPreset, 7},
            {AngeCameraHighSenPreset, 8},
            {AngeCameraLowSenPreset, 9},
            {OverheadStaticTrackerLoSen, 10},
            {TopCameraCorrTrackerPreset, 11 },
            {TopCameraQueuePreset, 12 },
            {OverheadVeryLoSen, 13 }
        };

        /// <summary>
        /// Each preset has its own base file name here, including the hidden ones, but the public
        /// lookup goes through SynonymsFileNames, which does not use the hidden presets' own
        /// entries.
        /// </summary>
        private static IReadOnlyDictionary<string, string> FilesMap { get; } = new Dictionary<string, string>
        {
            {AiUniversalPreset, "ai_default"},
            {AiPeopleOverheadPreset, "ai_overhead"},
            {AiPeopleTiltedPreset, "ai_human_tilted"},
            {FaceDetectionPreset, "face"},
            {DefaultPreset, "Default"},
            {TopCameraPreset, "top"},
            {TopCameraLowSenPreset, "top_lo_sen"},
            {TopCameraHighSenPreset, "top_hi_sen"},
            {AngeCameraHighSenPreset, "angle_hi_sen"},
            {AngeCameraLowSenPreset, "angle_lo_sen"},
            {OverheadStaticTrackerLoSen, "overhead_static_tracker_lo_sen"},
            {TopCameraCorrTrackerPreset, "top_corr_tr"},
            {TopCameraQueuePreset, "top_queue"},
            {OverheadVeryLoSen, "overhead_very_lo_sen"},
        };

        /// <summary>
        /// Static property initializers run in textual order, so FilesMap must stay declared above
        /// this map; if it moved below, FilesMap would still be null here and type initialization
        /// would throw. The hidden presets borrow another file, for example OverheadVeryLoSen gets
        /// FilesMap[TopCameraLowSenPreset], which is "top_lo_sen".
        /// </summary>
        private static IReadOnlyDictionary<string, string> SynonymsFileNames { get; } =
            new Dictionary<string, string>
            {
                {AiUniversalPreset, FilesMap[AiUniversalPreset]},
                {AiPeopleOverheadPreset, FilesMap[AiPeopleOverheadPreset]},
                {AiPeopleTiltedPreset, FilesMap[AiPeopleTiltedPreset]},
                {FaceDetectionPreset, FilesMap[FaceDetectionPreset]},
                {DefaultPreset, FilesMap[DefaultPreset]},
                {TopCameraPreset, FilesMap[TopCameraPreset]},
                {TopCameraLowSenPreset, FilesMap[TopCameraLowSenPreset]},
                {TopCameraHighSenPreset, FilesMap[TopCameraHighSenPreset]},
                {AngeCameraHighSenPreset, FilesMap[AngeCameraHighSenPreset]},
                {AngeCameraLowSenPreset, FilesMap[AngeCameraLowSenPreset]},
                {OverheadStaticTrackerLoSen, FilesMap[TopCameraPreset]},
                {TopCameraCorrTrackerPreset, FilesMap[TopCameraPreset]},
                {TopCameraQueuePreset, FilesMap[TopCameraPreset]},
                {OverheadVeryLoSen, FilesMap[TopCameraLowSenPreset]}
            };

        /// <summary>
        /// Visible presets map to themselves, and the four hidden ones map to their replacement,
        /// for example TopCameraQueuePreset becomes TopCameraPreset.
        /// </summary>
        private static IReadOnlyDictionary<string, string> SynonymsNames { get; } =
            new Dictionary<string, string>
            {
                {AiUniversalPreset, AiUniversalPreset},
                {AiPeopleOverheadPreset, AiPeopleOverheadPreset},
                {AiPeopleTiltedPreset, AiPeopleTiltedPreset},
                {FaceDetectionPreset, FaceDetectionPreset},
                {DefaultPreset, DefaultPreset},
                {TopCameraPreset, TopCameraPreset},
                {TopCameraLowSenPreset, TopCameraLowSenPreset},
                {TopCameraHighSenPreset, TopCameraHighSenPreset},
                {AngeCameraHighSenPreset, AngeCameraHighSenPreset},
                {AngeCameraLowSenPreset, AngeCameraLowSenPreset},
                {OverheadStaticTrackerLoSen, TopCameraPreset},
                {TopCameraCorrTrackerPreset, TopCameraPreset},
                {TopCameraQueuePreset, TopCameraPreset},
                {OverheadVeryLoSen, TopCameraLowSenPreset}
            };

        /// <summary>
        /// These are exactly the four names that SynonymsNames redirects to another preset.
        /// </summary>
        private static IReadOnlyList<string> HiddenList { get; } = new List<string>
        {
            {OverheadStaticTrackerLoSen},
            {TopCameraCorrTrackerPreset},
            {TopCameraQueuePreset},
            {OverheadVeryLoSen}
        };

        public static PresetOrientations GetOrientation(string name)
        {
            // The name must not be null, because Dictionary.ContainsKey throws on a null key;
            // GetOrder has the same precondition.
            if (!OrientationMap.ContainsKey(name))
                return PresetOrientations.NotSpecified;

            return OrientationMap[name];
        }

        public static int GetOrder(string name)
        {
            if (!OrderMap.ContainsKey(name)) return NoOrder;

            return OrderMap[name];
        }

        public static bool IsHidden(string name)
        {
            // Linear scan using ordinal string equality; a null name matches nothing and returns
            // false.
            return HiddenList.Any(i => i == name);
        }

        public static string GetName(string name)
        {
            // Null and unknown names pass through as given, so a custom name such as "MyPreset"
            // comes back unchanged, while OverheadStaticTrackerLoSen comes back as
            // TopCameraPreset.
            if (name is null || !SynonymsNames.ContainsKey(name)) return name;
            return SynonymsNames[name];
        }

        public static string GetFileName(string name)
        {
            // Unknown or null names get an empty string instead of null.
            if (name is null || !SynonymsFileNames.ContainsKey(name)) return "";
            return SynonymsFileNames[name];
        }
    }
}
