/*
 * Immutable value object for a channel's storage settings with value equality: ==, != and Equals
 * compare both sizes, both paths, the removal flag and the event types element by element. The
 * paths are compared with string ==, so two null paths count as equal.
 */
using System;
using Ixnotro.Common.Models;
using UtilsCommon;

namespace Ixnotro.Storage.Configs
{
    public class ChannelStorageConfigModel
    {
        public string VideoArchivePath { get; }
        
        public string SnapshotsArchivePath { get; }

        public int VideoArchiveSize { get; }
        
        public int SnapshotArchiveSize { get; }
        
        public EventTypeModels[] EventsTypesToStore { get; }
        
        public bool RemoveMediaOnDelete { get; }

        public ChannelStorageConfigModel(int videoArchiveSize,
                                         int snapshotArchiveSize,
                                         EventTypeModels[] eventsTypesToStore,
                                         string videoArchivePath,
                                         string snapshotArchivePath,
                                         bool removeMediaOnDelete)
        {
            RemoveMediaOnDelete = removeMediaOnDelete;
            VideoArchiveSize = videoArchiveSize;
            SnapshotArchiveSize = snapshotArchiveSize;
            EventsTypesToStore = eventsTypesToStore;
            VideoArchivePath = videoArchivePath;
            SnapshotsArchivePath = snapshotArchivePath;
        }

        /// <summary>
        /// Both operators go to the private static Equals, so null on either side is handled
        /// without a dereference.
        /// </summary>
        public static bool operator == (ChannelStorageConfigModel m1, ChannelStorageConfigModel m2)
        {
            return Equals(m1, m2);
        }
        
        public static bool operator != (ChannelStorageConfigModel m1, ChannelStorageConfigModel m2)
        {
            return !Equals(m1, m2);
        }
        
        public override bool Equals(object obj)
        {
            // Any object that is not a ChannelStorageConfigModel, including null, is unequal.
            return obj is ChannelStorageConfigModel && Equals(this, (ChannelStorageConfigModel)obj);
        }

        public override int GetHashCode()
        {
            // The array is compared element by element, so it is left out of the hash
            // to keep equal models hashing the same.
            return Tuple.Create(VideoArchiveSize, SnapshotArchiveSize, RemoveMediaOnDelete, SnapshotsArchivePath, VideoArchivePath).GetHashCode();
        }
        
        /// <summary>
        /// Equal references, and so two nulls, are equal. A single null is unequal.
        /// </summary>
        private static bool Equals(ChannelStorageConfigModel m1, ChannelStorageConfigModel m2)
        {
            if (ReferenceEquals(m1, m2))
                return true;

            if (ReferenceEquals(m1, null))
                return false;

            if (ReferenceEquals(m2, null))
                return false;

            // Scalar fields are checked first, so the element-by-element array comparison runs
            // only when all of them match.
            return m1.VideoArchiveSize == m2.VideoArchiveSize
                   && m1.SnapshotArchiveSize == m2.SnapshotArchiveSize
                   && m1.VideoArchivePath == m2.VideoArchivePath
                   && m1.SnapshotsArchivePath == m2.SnapshotsArchivePath
                   && m1.RemoveMediaOnDelete == m2.RemoveMediaOnDelete
                   && m1.EventsTypesToStore.ArrayEquals(m2.EventsTypesToStore, (mm1, mm2) => mm1 == mm2);
        }
    }
}
