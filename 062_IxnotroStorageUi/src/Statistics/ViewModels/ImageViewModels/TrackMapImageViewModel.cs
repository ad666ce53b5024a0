using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Ixnotro.Common.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = Ixnotro.Storage.Ui.Results.TrackMapImageViewModel.Result;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels
{
    /// <summary>
    /// The channel's track map picture; its buttons ask for a new map, reset it, open the track map
    /// folder and save the shown map.
    /// </summary>
    internal class TrackMapImageViewModel : DependencyObject
    {
        public static readonly DependencyProperty TrackMapProperty = PropDpEx.Register(nameof(TrackMap));

        private readonly IObservable<SnapshotModel> _observeTrackMap;

        /// <summary>
        /// JPEG bytes of the last track map, saved as they are.
        /// </summary>
        private byte[] _trackMapJpg;

        public BitmapSource TrackMap
        {
            get => (BitmapSource)GetValue(TrackMapProperty);
            set => SetValue(TrackMapProperty, value);
        }

        public SubjectCommand<object> TakeTrackMapCommand { get; }
        public SubjectCommand<object> ResetTrackMapCommand { get; }
        public SubjectCommand<object> OpenTrackMapFolderCommand { get; }
        public SubjectCommand<object> SaveTrackMapCommand { get; }

        public TrackMapImageViewModel(IObservable<SnapshotModel> observeTrackMap)
        {
            _observeTrackMap = observeTrackMap;
            TakeTrackMapCommand = new SubjectCommand<object>();
            ResetTrackMapCommand = new SubjectCommand<object>();
            OpenTrackMapFolderCommand = new SubjectCommand<object>();
            SaveTrackMapCommand = new SubjectCommand<object>();
        }

        public IObservable<Result> Start()
        {
            var trackMap = _observeTrackMap
                .ObserveOnSafe(SynchronizationContext.Current)
                .DoSafe(it =>
                {
                    using (var ms = new MemoryStream(it.Value))
                    {
                        var frame = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        frame.Freeze();
                        TrackMap = frame;
                    }
                    _trackMapJpg = it.Value;
                }, e => e.Log());

            return Result.Merge(
                trackMap.Select(_ => Result.SkipReturn()),
                TakeTrackMapCommand.Select(_ => Result.ReturnWithTakeTrackMap(Unit.Default)),
                ResetTrackMapCommand.Select(_ => Result.ReturnWithResetTrackMap(Unit.Default)),
                OpenTrackMapFolderCommand.Select(_ => Result.ReturnWithOpenTrackMapFolder(Unit.Default)),
                SaveTrackMapCommand
                    .Where(_ => _trackMapJpg != null)
                    .Select(_ => Result.ReturnWithSaveTrackMap(_trackMapJpg)));
        }
    }
}
