using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixnotro.Common.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = Ixnotro.Storage.Ui.Results.HeatmapImageViewModel.Result;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels
{
    /// <summary>
    /// The channel snapshot with the heatmap laid over it; its buttons ask for a new snapshot, open
    /// the heatmap folder and save the combined picture as JPEG.
    /// </summary>
    internal class HeatmapImageViewModel : DependencyObject
    {
        public static readonly DependencyProperty SnapshotProperty = PropDpEx.Register(nameof(Snapshot));
        public static readonly DependencyProperty HeatmapProperty = PropDpEx.Register(nameof(Heatmap));

        private readonly IObservable<SnapshotModel> _observeSnapshot;
        private readonly IObservable<BitmapData> _observeHeatmapImageData;

        public BitmapSource Snapshot
        {
            get => (BitmapSource)GetValue(SnapshotProperty);
            set => SetValue(SnapshotProperty, value);
        }

        public BitmapSource Heatmap
        {
            get => (BitmapSource)GetValue(HeatmapProperty);
            set => SetValue(HeatmapProperty, value);
        }

        public SubjectCommand<object> TakeSnapshotCommand { get; }
        public SubjectCommand<object> OpenHeatmapFolderCommand { get; }
        public SubjectCommand<object> SaveHeatmapCommand { get; }

        public HeatmapImageViewModel(IObservable<SnapshotModel> observeSnapshot, IObservable<BitmapData> observeHeatmapImageData)
        {
            _observeSnapshot = observeSnapshot;
            _observeHeatmapImageData = observeHeatmapImageData;
            TakeSnapshotCommand = new SubjectCommand<object>();
            OpenHeatmapFolderCommand = new SubjectCommand<object>();
            SaveHeatmapCommand = new SubjectCommand<object>();
        }

        public IObservable<Result> Start()
        {
            // Snapshot bytes are a JPEG; the heatmap comes as raw BGRA pixels.
            var snapshot = _observeSnapshot
                .ObserveOnSafe(SynchronizationContext.Current)
                .DoSafe(it => Snapshot = Decode(it.Value), e => e.Log());

            var heatmap = _observeHeatmapImageData
                .DoSafe(it => Heatmap = BitmapSource.Create(it.Width, it.Height, 96, 96, PixelFormats.Bgra32, null, it.Data, it.Stride),
                    e => e.Log());

            return Result.Merge(
                snapshot.Select(_ => Result.SkipReturn()),
                heatmap.Select(_ => Result.SkipReturn()),
                TakeSnapshotCommand.Select(_ => Result.ReturnWithTakeSnapshot(Unit.Default)),
                OpenHeatmapFolderCommand.Select(_ => Result.ReturnWithOpenHeatmapFolder(Unit.Default)),
                SaveHeatmapCommand
                    .Where(_ => Snapshot != null)
                    .Select(_ => Result.ReturnWithSaveHeatmap(Compose(Snapshot, Heatmap))));
        }

        private static BitmapSource Decode(byte[] jpg)
        {
            using (var ms = new MemoryStream(jpg))
            {
                var frame = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                frame.Freeze();
                return frame;
            }
        }

        /// <summary>
        /// Draws the heatmap stretched over the snapshot and encodes the result as JPEG.
        /// </summary>
        internal static byte[] Compose(BitmapSource snapshot, BitmapSource heatmap)
        {
            var rect = new Rect(0, 0, snapshot.PixelWidth, snapshot.PixelHeight);
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawImage(snapshot, rect);
                if (heatmap != null)
                    dc.DrawImage(heatmap, rect);
            }

            var bmp = new RenderTargetBitmap(snapshot.PixelWidth, snapshot.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(visual);

            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }
    }
}
