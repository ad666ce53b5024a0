/*
 * Holds five storage path strings, set once in the constructor and exposed through read-only
 * properties, so an instance never changes after creation.
 */
namespace Ixnotro.Storage.Ui.Settings.Models
{
    internal class StorageModel
    {
        /// <summary>
        /// Parameter order must match the intended properties. All five are strings, so the
        /// compiler cannot flag a swapped pair, and values, nulls included, are stored as given.
        /// </summary>
        public StorageModel(string recordingPath, string snapshotPath, string heatmapPath, string trackmapPath,
            string dataBasePath)
        {
            RecordingPath = recordingPath;
            SnapshotPath = snapshotPath;
            HeatmapPath = heatmapPath;
            TrackmapPath = trackmapPath;
            DataBasePath = dataBasePath;
        }

        public string RecordingPath { get; }

        public string SnapshotPath { get; }

        public string HeatmapPath { get; }

        public string TrackmapPath { get; }
        
        public string DataBasePath { get;  }
    }
}
