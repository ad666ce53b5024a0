/*
 * Manages one snapshot folder per channel under a root path. The constructor creates the folder,
 * and ClearMaxCount prunes it with ImageUtil.DeleteOldest using the supplied limit.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Utils;
using Ixnotro.Core.Interfaces;
using UtilsCommon;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using System.IO;
using static Loggers.LoggerEx;

namespace PanelRecentEvents.RecentEventsStorage
{

    internal class RecentEventsStorageManager
    {
        public Id<ICoreChannelConfigModel> Id { get; }

        private readonly string _path;
        private int _max;

        public RecentEventsStorageManager(IVideoChannel channel, String  snapPath, IScheduler ctx)
        {
            // The folder name is the channel id value, so each channel gets its own subfolder;
            // CreateDirectory does nothing if the folder already exists.
            _path = Path.Combine(snapPath, channel.Id.Value);
            Directory.CreateDirectory(_path);

            Id = channel.Id;
        }

        /// <summary>
        /// Stores the limit and prunes on every call, not only when the limit changes.
        /// </summary>
        public void ClearMaxCount(Int32 max)
        {
            _max = max;
            ImageUtil.DeleteOldest(_path, _max);
        }
    }

}
