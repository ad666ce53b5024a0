/*
 * Defines two IPC storage settings types, one for the global storage folders and one for
 * per-channel archive limits, plus extension methods that map each to and from its storage model.
 * The global type has setters so a serializer or caller can fill it after construction. The
 * channel type is get-only and is set once through its six-argument constructor. Each mapping
 * copies field by field and has to keep the constructor parameter order straight on both sides.
 */
using System;
using System.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Configs;

namespace Ixnotro.Core.Interfaces
{
    [Serializable]
    public class StorageConfigIpc
    {
        public String RecordingPath { get; set; }
        public String SnapshotPath { get; set; }
        public String DataBasePath { get; set; }
        public String HeatMapPath { get; set; }
        public String TrackMapPath { get; set; }

        public StorageConfigIpc() { }

        /// <summary>
        /// Parameter order differs from property order: heat map path comes before track map path,
        /// and the database path comes last.
        /// </summary>
        public StorageConfigIpc(String recordingPath, string snapshotPath, String heatMapPath, String trackMapPath, String dataBasePath)
        {
            RecordingPath = recordingPath;
            SnapshotPath = snapshotPath;
            HeatMapPath = heatMapPath;
            TrackMapPath = trackMapPath;
            DataBasePath = dataBasePath;
        }
    }

    [Serializable]
    public class ChannelStorageConfigIpc
    {
        public string VideoArchivePath { get; }
        public string SnapshotsArchivePath { get; }
        public int VideoArchiveSize { get; }
        public int SnapshotArchiveSize { get; }

        public EventTypeModels[] EventsTypesToStore { get; }
        public bool RemoveMediaOnDelete { get; }

        /// <summary>
        /// Leaves every property null, zero or false, since the properties have no setters.
        /// </summary>
        public ChannelStorageConfigIpc()
        {

        }

        /// <summary>
        /// Takes the two sizes first, then the event types, then the two paths, then the delete
        /// flag; both mappings below pass arguments in this order.
        /// </summary>
        public ChannelStorageConfigIpc(int videoArchiveSize, int snapshotArchiveSize,
            EventTypeModels[] eventsTypesToStore, string videoArchivePath, string snapshotArchivePath, bool removeMediaOnDelete)
        {
            RemoveMediaOnDelete = removeMediaOnDelete;
            VideoArchiveSize = videoArchiveSize;
            SnapshotArchiveSize = snapshotArchiveSize;
            // Stored by reference; the mappings below pass in a copied array.
            EventsTypesToStore = eventsTypesToStore;
            VideoArchivePath = videoArchivePath;
            SnapshotsArchivePath = snapshotArchivePath;
        }
    }

    public static class StorageConfigIpcExt
    {
        /// <summary>
        /// Reads each path and passes them in the model constructor's order, with TrackMapPath read
        /// inline; the values pass through unchanged.
        /// </summary>
        public static StorageConfigModel CreateStorageConfigModel(this StorageConfigIpc storage)
        {
            var recordingPath = storage.RecordingPath;
            var snapshotPath = storage.SnapshotPath;
            var heatMapPath = storage.HeatMapPath;
            var dbPath = storage.DataBasePath;
            return new StorageConfigModel(recordingPath, snapshotPath, heatMapPath, storage.TrackMapPath, dbPath);
        }

        /// <summary>
        /// Reverse of the method above; the shared name is resolved by the receiver's type.
        /// </summary>
        public static StorageConfigIpc CreateStorageConfigModel(this StorageConfigModel storage)
        {
            var recordingPath = storage.RecordingPath;
            var snapshotPath = storage.SnapshotPath;
            var heatMapPath = storage.HeatMapPath;
            var dbPath = storage.DataBasePath;
            return new StorageConfigIpc(recordingPath, snapshotPath, heatMapPath, storage.TrackMapPath, dbPath);
        }
    }

    public static class ChannelStorageConfigIpcExt
    {
        /// <summary>
        /// EventsTypesToStore is copied with ToArray so the model and the IPC object do not share
        /// one array; a null array there throws.
        /// </summary>
        public static ChannelStorageConfigModel CreateStorageConfigModel(this ChannelStorageConfigIpc storage)
            => new ChannelStorageConfigModel (
                storage.VideoArchiveSize,
                storage.SnapshotArchiveSize,
                storage.EventsTypesToStore.ToArray(),
                storage.VideoArchivePath,
                storage.SnapshotsArchivePath,
                storage.RemoveMediaOnDelete);

        /// <summary>
        /// Reverse mapping with the same argument order and the same copy of the event types.
        /// </summary>
        public static ChannelStorageConfigIpc CreateStorageConfigModel(this ChannelStorageConfigModel storage)
            => new ChannelStorageConfigIpc(
                storage.VideoArchiveSize,
                storage.SnapshotArchiveSize,
                storage.EventsTypesToStore.ToArray(),
                storage.VideoArchivePath,
                storage.SnapshotsArchivePath,
                storage.RemoveMediaOnDelete);
    }
}
