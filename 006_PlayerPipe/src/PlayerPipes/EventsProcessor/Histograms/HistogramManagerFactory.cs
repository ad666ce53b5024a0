// ReSharper disable NotResolvedInText
// ReSharper disable PossibleMultipleEnumeration

using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Configs;
using Loggers;
using Player.Pipe.PlayerPipes.AnalyticsProcessors;
using UtilsCommon;
using UtilsDisposables;
using File = System.IO.File;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms
{
    internal class HistogramManagerFactory : IDisposable
    {
        /// <summary>
        /// The file name is fixed and the folder comes from the channel id, so each channel keeps
        /// its own single backup file.
        /// </summary>
        private const string BackupFileName = "stat__backup__.xml";
        private readonly HistogramBackupManager _backupMngr;
        private readonly IScheduler _ctx;
        private string TempPath { get; }
        private string TempFile { get; }

        /// <summary>
        /// Holds the subscription that deletes the backup file after a restore, and Dispose
        /// releases it.
        /// </summary>
        private readonly CompositeTrack disposables = new CompositeTrack();

        public HistogramManagerFactory(string chanId, IScheduler ctx)
        {
            _ctx = ctx;
            _backupMngr = new HistogramBackupManager();
            // For example, chanId "a1" gives TempDir/a1, and the file then becomes
            // TempDir/a1/stat__backup__.xml.
            TempPath = Path.Combine(StorageEnvironmentConfig.TempDir, chanId);
            TempFile = Path.Combine(TempPath, BackupFileName);
        }

        public void Backup(HistogramManager hmngr)
        {
            // Snapshots every collection held by the manager and stamps the snapshot in UTC, and
            // the second lambda passed to Select hands an exception to LoggerEx.Log.
            var genCollection = new HistogramsCollectionModel()
            {
                CreationTime = DateTime.UtcNow,
                HistogramsModels = hmngr.Histograms
                    .Select(i => _backupMngr.CreateBackup(i.Value), e => LoggerEx.Log(e))
                    .ToArray()
            };

            // Creates the channel folder if it is missing, and does nothing when it already
            // exists, so the write that follows has a target directory.
            Directory.CreateDirectory(TempPath);
            genCollection.Serialize(TempFile);
        }

        /// <summary>
        /// Returns a restored manager when the backup file exists and a fresh one otherwise. An
        /// exception from either path is logged and a fresh manager is built in its place, so a
        /// damaged backup never stops creation.
        /// </summary>
        public HistogramManager Create(
            IObservable<AnalyticsModel> observeAnalyticsModel,
            IObservable<PresetDescription> observePreset)
        {
            LoggerEx.Log($"{Environment.NewLine}HistogramManager.Create()");
            HistogramManager mngr = null;

            try
            {
                mngr = File.Exists(TempFile)
                    ? Restore(observeAnalyticsModel, observePreset)
                    : CreateNew(observeAnalyticsModel, observePreset);
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }

            return mngr ?? CreateNew(observeAnalyticsModel, observePreset);
        }

        private HistogramManager Restore(
            IObservable<AnalyticsModel> observeAnalyticsModel,
            IObservable<PresetDescription> observePreset)
        {
            LoggerEx.LogDebug1("Temp file exists. start restoration");

            // If reading the file fails, generalModel stays null and the manager gets the same
            // null model that CreateNew passes.
            HistogramsCollectionModel generalModel = null;
            try
            {
            generalModel = new FileInfo(TempFile).Deserialize<HistogramsCollectionModel>();
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }

            var hmngr = new HistogramManager(_ctx, observeAnalyticsModel, observePreset, generalModel);
            // The backup file is deleted only after the first value from ObserveBackupDone, so
            // until then a restart can still restore from it. Take(1) then ends the subscription.
            hmngr.ObserveBackupDone
                .Take(1)
                .Subscribe(_ => File.Delete(TempFile), e => LoggerEx.Log(e), disposables);

            return hmngr;
        }

        private HistogramManager CreateNew(
            IObservable<AnalyticsModel> observeAnalyticsModel,
            IObservable<PresetDescription> observePreset) 
            => new HistogramManager(_ctx, observeAnalyticsModel, observePreset, null);

        public void Dispose()
        {
            disposables.Dispose();
        }
    }
}
