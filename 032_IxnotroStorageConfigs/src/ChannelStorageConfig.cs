/*
 * Holds a channel's storage settings in a stored shape with two slots, Conf0 and Conf1, and
 * converts them to and from ChannelStorageConfigModel. New configs made by Create fill only Conf1.
 * Reading goes through GetValid, which prefers Conf1 and, when only Conf0 is present, builds Conf1
 * from it in place. The two path properties are marked obsolete but are still copied in both
 * directions, with the warning turned off around those lines.
 */
using System;
using System.Linq;
using Ixnotro.Common.Models;
using UtilsCommon;

namespace Ixnotro.Storage.Configs
{
    public class ChannelStorageConfig
    {
        public class Config
        {
            [Obsolete]
            public string VideoArchivePath { get; set; }

            [Obsolete]
            public string SnapshotsArchivePath { get; set; }

            public int VideoArchiveSize { get; set; }

            public int SnapshotArchiveSize { get; set; }

            public EventTypeModels[] EventsTypesToStore { get; set; }

            public bool RemoveMediaOnDelete { get; set; }
        }

        public ChannelStorageConfig.Config Conf0 { get; set; }

        public ChannelStorageConfig.Config Conf1 { get; set; }

        /// <summary>
        /// Returns Conf1 when it is set. It returns null when both slots are empty. Otherwise it
        /// fills Conf1 from Conf0 and returns that. Because Conf1 is stored on the passed object,
        /// later calls return the same instance.
        /// </summary>
        internal static Config GetValid(ChannelStorageConfig conf)
        {
            if(conf.Conf1 != null)
                return conf.Conf1;

            if(conf.Conf0 == null)
                return null;

#pragma warning disable 618
            // Statistics is placed first in the migrated event types and Distinct keeps only its
            // first occurrence. For example, [A, Statistics] becomes [Statistics, A, Statistics]
            // and then [Statistics, A], so Statistics always appears exactly once, at the front.
            conf.Conf1 = new Config
                         {
                             RemoveMediaOnDelete = conf.Conf0.RemoveMediaOnDelete,
                             SnapshotArchiveSize = conf.Conf0.SnapshotArchiveSize,
                             SnapshotsArchivePath = conf.Conf0.SnapshotsArchivePath,
                             VideoArchivePath = conf.Conf0.VideoArchivePath,
                             VideoArchiveSize = conf.Conf0.VideoArchiveSize,
                             EventsTypesToStore = conf.Conf0.EventsTypesToStore.StartWith(EventTypeModels.Statistics).Distinct().ToArray()
            };
#pragma warning restore 618

            return conf.Conf1;
        }

        /// <summary>
        /// Builds a config whose values sit only in Conf1, leaving Conf0 null, so GetValid returns
        /// these values directly.
        /// </summary>
        public static ChannelStorageConfig Create(int videoArchiveSize,
                                                  int snapshotArchiveSize,
                                                  EventTypeModels[] eventsTypesToStore,
                                                  string videoArchivePath,
                                                  string snapshotsArchivePath,
                                                  bool removeediaOnDelete)
        {
            return new ChannelStorageConfig
            {
                Conf1 = new Config
                        {
                            VideoArchiveSize = videoArchiveSize,
                            SnapshotArchiveSize = snapshotArchiveSize,
                            EventsTypesToStore = eventsTypesToStore,
#pragma warning disable 618
                            SnapshotsArchivePath = snapshotsArchivePath,
                            VideoArchivePath = videoArchivePath,
#pragma warning restore 618
                            RemoveMediaOnDelete = removeediaOnDelete
                        }
            };
        }
    }

    internal static class ChannelStorageConfigEx
    {
        /// <summary>
        /// Model to stored shape, always through Create, so the result carries only Conf1.
        /// </summary>
        public static ChannelStorageConfig Convert(this ChannelStorageConfigModel model)
        {
            return ChannelStorageConfig.Create(model.VideoArchiveSize,
                                               model.SnapshotArchiveSize,
                                               model.EventsTypesToStore,
                                               model.VideoArchivePath,
                                               model.SnapshotsArchivePath,
                                               model.RemoveMediaOnDelete);
        }

        /// <summary>
        /// Stored shape to model. The values are read from whichever slot GetValid picks, so
        /// reading a Conf0-only config also fills its Conf1.
        /// </summary>
        public static ChannelStorageConfigModel Convert(this ChannelStorageConfig config)
        {
            var c = ChannelStorageConfig.GetValid(config);
            // Both slots empty gives a null model. The manager's Load falls back to the defaults
            // in that case.
            if(c == null)
                return null;
#pragma warning disable 618
            return new ChannelStorageConfigModel(c.VideoArchiveSize, c.SnapshotArchiveSize, c.EventsTypesToStore, c.VideoArchivePath, c.SnapshotsArchivePath, c.RemoveMediaOnDelete);
#pragma warning restore 618
        }
    }
}
