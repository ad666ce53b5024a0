/*
 * Builds the WPF control that shows video frames for a given player type. Both controls read from
 * the same BufferInfo and poll it every 100 ms on the UI thread while loaded. ImageHost redraws
 * only when the buffer reports a change, drawing the image fitted and clipped into its own area.
 * SimpleBitmapHost sets the buffer's bitmap as the Source of a child Image on every tick. In both
 * controls, a drawing exception is passed to the frameLog callback with the calling type's name
 * instead of propagating.
 */
using Ixnotro.Common.Types;
using Loggers;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using log4net;
using System.Windows.Threading;
using UtilsDisposables;
using System.Reactive.Linq;
using System.Threading;
using UtilsWpf;

namespace Player.Pipe.UiElements
{
    internal class RendererFactory
    {
        public IRenderer CreateRenderer(PlayerTypeIpc i, BufferInfo buff, Action<string> frameLog)
        {
            LoggerEx.LogDebug1($"{Environment.NewLine}Player type received: {i}");
            // Imagehost selects ImageHost, and any other value, including unexpected ones, falls
            // back to SimpleBitmapHost.
            switch (i)
            {
                case PlayerTypeIpc.Imagehost: return new ImageHost(buff, frameLog);
                default: return new SimpleBitmapHost(buff, frameLog);
            }
        }

        class ImageHost : System.Windows.Controls.Control, IRenderer
        {
            SerialTrack _renderDisp = new SerialTrack();
            Action<string> _frameLog;

            public int LastFrameRate;
            int _frameRate;

            BufferInfo _buffer;
            public ImageHost(BufferInfo buff, Action<string> frameLog)
            {
                _buffer = buff;
                _frameLog = frameLog;
                this.Unloaded += ImageHost_Unloaded;
                this.Loaded += ImageHost_Loaded;
            }

            private void ImageHost_Loaded(object sender, RoutedEventArgs e)
            {
                // Emptying the slot first means a repeated Loaded leaves only one polling timer in
                // place.
                _renderDisp.Disposable = null;
                // Interval ticks arrive on a timer thread, and ObserveOn moves them onto the UI
                // context that is current during Loaded, so the Changed check and InvalidateVisual
                // both run there.
                _renderDisp.Disposable = Observable
                    .Interval(TimeSpan.FromMilliseconds(100))
                    .ObserveOn(SynchronizationContext.Current)
                    .Where(_ => _buffer.Changed)
                    .Subscribe(_ => this.InvalidateVisual());
            }

            private void ImageHost_Unloaded(object sender, RoutedEventArgs e)
            {
                _renderDisp.Disposable = null;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                Draw(drawingContext);
                base.OnRender(drawingContext);
            }

            private void Draw(DrawingContext dc)
            {
                try
                {
                    Render(dc);
                }
                catch (Exception ex)
                {
                    // StackTrace(1) skips Draw's own frame, so frame 0 is its caller. If any step
                    // in the chain is missing, the result is null and the message ends with an
                    // empty line.
                    string callingClass = new StackTrace(1)
                        .GetFrame(0)?
                        .GetMethod()?
                        .DeclaringType?
                        .FullName;
                    string message = $"{ex}{Environment.NewLine}{callingClass}";
                    _frameLog(message);
                }
            }

            void Render(DrawingContext dc)
            {
                var bp = _buffer.GetImage();
                if (bp == null)
                {
                    return;
                }
                // ImagePosition.Resize maps the image size into the control's size and returns the
                // rectangle the image is drawn into. Both sizes are truncated to int first.
                var res = UtilsWpf.ImagePosition.Resize(
                    (int)bp.Width,
                    (int)bp.Height,
                  (int)this.ActualWidth,
                  (int)this.ActualHeight);

                Rect rect = new Rect(new Point(res.outputX, res.outputY), new Size(res.outputWidth, res.outputHeight));

                // The clip stops any part of that rectangle beyond RenderSize from drawing outside
                // the control, and Pop removes the clip again.
                dc.PushClip(new RectangleGeometry(new Rect(RenderSize)));
                dc.DrawImage(bp, rect);
                dc.Pop();
            }
        }

        class SimpleBitmapHost : ContentControl, IRenderer
        {
            SerialTrack _renderDisp = new SerialTrack();
            Action<string> _frameLog;
            public int LastFrameRate;
            int _frameRate;

            BufferInfo _buffer;
            WriteableBitmap _wbmp;
            System.Windows.Controls.Image _img;

            public SimpleBitmapHost(BufferInfo buff, Action<string> frameLog)
            {
                _buffer = buff;
                _frameLog = frameLog;
                Unloaded += ImageHost_Unloaded;
                Loaded += ImageHost_Loaded;
            }

            private void ImageHost_Loaded(object sender, RoutedEventArgs e)
            {
                // Each load creates a new Image as Content, and Unloaded removes it along with the
                // cached bitmap, so nothing from the old image survives a reload.
                _img = new System.Windows.Controls.Image();
                this.Content = _img;

                // The subscription is kept so that unloading stops it, and a new load replaces
                // any earlier one.
                _renderDisp.Disposable = Observable.Interval(TimeSpan.FromMilliseconds(100))
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(_ => Draw());
            }

            private void ImageHost_Unloaded(object sender, RoutedEventArgs e)
            {
                _renderDisp.Disposable = null;
                Content = null;
                _wbmp = null;
            }

            void Draw()
            {
                try
                {
                    Render();
                }
                catch (Exception ex)
                {
                    // Same caller lookup as in ImageHost.Draw.
                    string callingClass = new StackTrace(1)
                        .GetFrame(0)?
                        .GetMethod()?
                        .DeclaringType?
                        .FullName;
                    string message = $"{ex}{Environment.NewLine}{callingClass}";
                    _frameLog(message);
                }
            }

            void Render()
            {
                // Unlike ImageHost, this runs on every tick without checking Changed, and a null
                // bitmap leaves the previous Source on screen.
                var bp = _buffer.GetBitmapImage();
                if (bp == null)
                {
                    return;
                }
                _img.Source = bp;
            }
        }
    }
}
