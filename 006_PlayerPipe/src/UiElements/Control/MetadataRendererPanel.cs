/*
 * Draws a metadata overlay, the latest RenderModel plus a frame-rate string, on a WPF panel placed
 * over the video. While the panel is loaded, _disposables holds three subscriptions. One stores
 * each new RenderModel under a lock, one stores each frame-rate string, and one requests a redraw
 * on every rendering notification unless the skip processor says to skip. OnRender copies the
 * stored model under the same lock and passes it to MetadataRenderer with the panel size, its
 * Canvas top offset and a device scale factor. SetOutputPosition moves and sizes the panel to the
 * video output rectangle, scaled by that same factor.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Interop;
using Ixnotro.Common.Models;
using Loggers;
using MetadataRenderer;
using MetadataRenderer.Models;
using Player.Pipe.PlayerPipes.VideoProcessors;
using UtilsDisposables;
using UtilsWpf;
using System.Runtime.InteropServices;
using static UtilsWpf.ImagePosition;
using System.Windows.Threading;

namespace Player.Pipe.UiElements.Control
{
    public class MetadataRendererPanel : Panel
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();
        object sync = new object();

        public bool ShowMetadata { get; set; } = true;

        readonly IObservable<string> _obsFrameRate;
        readonly MetadataRenderer.MetadataRenderer _renderer;
        RenderModel _lastMetadata;
        string _lastFps;
        IObservable<RenderModel> ObserveMetaFrame { get; }
        readonly Dispatcher _dispatch;
        readonly PlayerPipes.VideoProcessors.IFramesSkip _skipProcessor;

        public MetadataRendererPanel(
            PlayerPipes.VideoProcessors.IFramesSkip skipProcessor,
            IObservable<RenderModel>
            observeMetaFrame,
            IObservable<string> obsFrameRate)
            {
            _skipProcessor = skipProcessor;
            _obsFrameRate = obsFrameRate;
            // Captures the dispatcher of the constructing thread, and SetOutputPosition marshals
            // its work onto it, so the panel should be created on the UI thread.
            _dispatch=Dispatcher.CurrentDispatcher;
            _renderer = new MetadataRenderer.MetadataRenderer();

            ObserveMetaFrame = observeMetaFrame;
            this.Loaded += MetadaRenderer_Loaded;
            this.Unloaded += MetadaRenderer_Unloaded;
        }

        ImagePosition.OutPosition _lastRendSize;

        internal void SetOutputPosition(ImagePosition.OutPosition rendSize)
        {
            // Runs synchronously on the dispatcher thread, where _lastRendSize is compared and
            // stored. The property writes are then queued with BeginInvoke, so an unchanged
            // rectangle causes no writes. Example: outputX 100 with a factor of 0.8 sets
            // Canvas.Left to 80.
            _dispatch.Invoke(() =>
            {
                try
                {
                    if (!(_lastRendSize.Equals(rendSize)))
                    {
                        _lastRendSize = rendSize;
                        double m = Multiply();

                        _dispatch.BeginInvoke(new Action(() =>
                           {
                               this.SetValue(Canvas.TopProperty, rendSize.outputY * m);
                               this.SetValue(Canvas.LeftProperty, rendSize.outputX * m);
                               this.SetValue(Panel.WidthProperty, rendSize.outputWidth * m);
                               this.SetValue(Panel.HeightProperty, rendSize.outputHeight * m);
                           }));
                    }
                }
                catch (Exception ex)
                {
                    LoggerEx.Log(ex);
                }
            });
        }

        private void MetadaRenderer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the subscriptions made in Loaded, so they do not pile up across load and
            // unload cycles.
            _disposables.Clear();
        }

        private void MetadaRenderer_Loaded(object sender, RoutedEventArgs eargs)
        {
            ObserveMetaFrame?.Subscribe(
                i =>
                {
                    lock (sync)
                    {
                        _lastMetadata = i;
                    }
                },
                e =>
                {
                    Logger.Log(e);
                },
                _disposables);

            _obsFrameRate.Subscribe(
                it =>
                {
                    _lastFps = it;
                },
                e =>
                {
                    LoggerEx.Log(e);
                },
                _disposables);

            // The redraw is a side effect inside Select, and the empty Subscribe is there only to
            // start the sequence.
            _disposables.Add(
                CompositionTargetEx.ObserveRenderingCall()
                .Select((_,c)=>
                {
                    if (!_skipProcessor.Skip())
                        this.InvalidateVisual();
                    return Unit.Default;
                },
                e => LoggerEx.Log(e))
                .Subscribe(
                    v => { }));
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            if (!ShowMetadata)
            {
                return;
            }

            try
            {
                RenderModel localCpy=null;
                lock (sync)
                {
                    if (_lastMetadata == null)
                    {
                        return;
                    }

                    // Cloning inside the lock lets rendering work on a copy while the metadata
                    // subscription may replace _lastMetadata from another thread.
                    localCpy = _lastMetadata.Clone();
                }

                double panelWidth = this.ActualWidth;
                double panelHeight = this.ActualHeight;

                double offsetY = (double)GetValue(Canvas.TopProperty);

                // Display resolution is used for every preset except Master.
                bool useDispResol = localCpy.PresetType != PresetTypes.Master;

                _renderer.Render(dc, localCpy, _lastFps, panelWidth, panelHeight, offsetY, true, useDispResol, Multiply());
            }
            catch (Exception ex)
            {
                LoggerEx.Log(ex);
            }
        }

        /// <summary>
        /// Returns the horizontal scale from device pixels to device-independent units, for example
        /// 0.8 at 120 DPI (96/120). When there is no PresentationSource, such as before the panel
        /// is shown, a temporary HwndSource supplies the transform and is disposed right after.
        /// </summary>
        private double Multiply()
        {
            Matrix m;
            var source = PresentationSource.FromVisual(this);

            if (source != null)
            {
                m = source.CompositionTarget.TransformFromDevice;
            }
            else
            {
                using (HwndSource src = new HwndSource(new HwndSourceParameters()))
                {
                    m = src.CompositionTarget.TransformFromDevice;
                }
            }
            return m.M11;
        }
    }
}
