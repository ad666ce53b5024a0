/*
 * Draws the archived metadata overlay for a recording at a given time. Timestamp is registered
 * with Start as its handler. Start loads the file's .bin metadata through MetaProcessor on a new
 * thread and records the timestamp's milliseconds. OnRender asks the processor for the model at
 * that time, places the control over the fitted video rectangle and hands the drawing to
 * MetadataRenderer.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using BrandContract;
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Control.ArchivePlayer;
using Loggers;
using MetadataRenderer;
using MetadataRenderer.Models;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using static UtilsWpf.ImagePosition;

namespace VideoArchive.Views.Controls
{
    internal class ArchiveMetaRenderer : Control
    {
        public static readonly DependencyProperty TimestampProperty =
            PropDpEx.Register<ArchiveMetaRenderer, FileTime>("Timestamp", o => o.Start);

        public static readonly DependencyProperty ScaleModelProperty =
            PropDpEx.Register<ArchiveMetaRenderer, ScaleModel>("ScaleModel");

        public static readonly DependencyProperty LoadingProperty =
            PropDpEx.Register<ArchiveMetaRenderer, bool>("Loading");

        public FileTime Timestamp
        {
            get => (FileTime)GetValue(TimestampProperty);
            set => SetValue(TimestampProperty, value);
        }

        public ScaleModel ScaleModel
        {
            get => (ScaleModel)GetValue(ScaleModelProperty);
            set => SetValue(ScaleModelProperty, value);
        }

        public bool Loading
        {
            get => (bool)GetValue(LoadingProperty);
            set => SetValue(LoadingProperty, value);
        }

        private readonly MetaProcessor _metaProcessor;
        private readonly MetadataRenderer.MetadataRenderer _renderer;
        private Dispatcher _dispatch;
        /// <summary>
        /// Static, so every renderer instance shares it.
        /// </summary>
        private static readonly IServiceResources _serviceResources = ServiceResourceLoader.InitServiceResources();
        private double _progress;
        /// <summary>
        /// The pending background load; disposing it keeps an earlier load's completion from
        /// clearing Loading for a newer file.
        /// </summary>
        private IDisposable _loading;
        /// <summary>
        /// The layout applied last, so Canvas position and size are written only when the rectangle
        /// changes.
        /// </summary>
        private OutPosition _lastRendSize;


        public ArchiveMetaRenderer()
        {
            _renderer = new MetadataRenderer.MetadataRenderer();
            _metaProcessor = new MetaProcessor(_serviceResources);
            _dispatch = Dispatcher.CurrentDispatcher;
            CompositionTargetEx.ObserveRenderingCall().Select((_, c) => Unit.Default, e => e.Log())
                .Subscribe();
        }

        private void Start(FileTime ftime)
        {
            _loading?.Dispose();
            InvalidateVisual();
            Loading = false;
            _progress = 0;
            // Metadata sits next to the recording as its path plus ".bin", so "a.mp4" maps to
            // "a.mp4.bin".
            var fi = new FileInfo(ftime.Path + ".bin");

            if (!fi.Exists)
            {
                // Clearing the processor makes GetForTime return null, so nothing is drawn for a
                // recording with no metadata.
                _metaProcessor.Stop();
                return;
            }

            Loading = true;
            // Deserialization runs off the UI thread. Completion is observed on the context
            // captured here, where Loading is reset.
            _loading = Observable.Return(Unit.Default).SubscribeOnSafe(new NewThreadScheduler())
                .DoSafe(_ => _metaProcessor.NextFile(ftime), e => e.Log())
                .Take(1)
                .ObserveOnSafe(SynchronizationContext.Current)
                .Subscribe(_ =>
                {
                    Loading = false;
                });

            // This is the time used for the lookup in OnRender.
            _progress = ftime.Milleseconds;

            InvalidateVisual();
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn while metadata loads or before the scale model is set.
            if (Loading || ScaleModel == null)
                return;
            var rmodel = _metaProcessor.GetForTime(_progress);

            if (rmodel is null)
                return;

            // Fits the original frame into the display area; the resulting rectangle becomes this
            // control's position and size.
            var rr = ImagePosition.Resize(ScaleModel.OriginWidth, ScaleModel.OriginHeight,
                ScaleModel.DisplayWidth, ScaleModel.DisplayHeight);
            SetOutputPosition(rr);

            _renderer.Render(drawingContext
                , rmodel, null
                , ActualWidth,
                ActualHeight, 
                0.0, 
                true, 
                true,
                1);
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// The comparison runs synchronously on the dispatcher, and the property writes are queued
        /// afterwards.
        /// </summary>
        internal void SetOutputPosition(OutPosition rendSize)
        {
            _dispatch.Invoke(() =>
            {
                try
                {
                    if (!_lastRendSize.Equals(rendSize))
                    {
                        _lastRendSize = rendSize;
                        // Converts device pixels to device-independent units. At 150% scaling M11
                        // is about 0.667, so an output width of 300 becomes 200.
                        var multiply = Multiply();
                        _dispatch.BeginInvoke(new Action(() =>
                        {
                            SetValue(Canvas.TopProperty, rendSize.outputY * multiply);
                            SetValue(Canvas.LeftProperty, rendSize.outputX * multiply);
                            SetValue(WidthProperty, rendSize.outputWidth * multiply);
                            SetValue(HeightProperty, rendSize.outputHeight * multiply);
                        }));
                    }
                }
                catch (Exception e)
                {
                    e.Log();
                }
            });
        }

        private double Multiply()
        {
            var source = PresentationSource.FromVisual(this);

            if (source != null)
                return source.CompositionTarget.TransformFromDevice.M11;

            // When the control is not yet in a presentation source, a temporary HwndSource
            // supplies the system factor and is then disposed.
            using (var hwndSource = new HwndSource(new HwndSourceParameters()))
                return hwndSource.CompositionTarget.TransformFromDevice.M11;
        }
    }
}
