/*
 * Shows a shell thumbnail for the VideoFile in the attached Border's DataContext and reports its
 * aspect ratio and the host's height back to that file. On each reload, triggered through FilePath
 * or Thumbnail, RunAction starts two pipelines. The first waits until the border has a nonzero
 * size, then reads the thumbnail to BMP bytes on a dedicated event-loop thread. It then decodes
 * them on the calling synchronization context into Thumbnail and clears the file's Loading flag.
 * The second watches Host size changes and passes the host height to the file on the next
 * rendering pass. The subscriptions and the scheduler go into one CompositeTrack, which is
 * returned to the caller to dispose.
 */
using System;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Loggers;
using Microsoft.WindowsAPICodePack.Shell;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using VideoArchive.ViewModels.Models;

namespace VideoArchive.Views.Behaviors
{
    internal class SnapshotBehavior : ReloadBehavior<Border>
    {
        public static readonly DependencyProperty HostProperty = PropDpEx.Register<SnapshotBehavior>("Host");
        public static readonly DependencyProperty ThumbnailProperty = PropDpEx.Register<SnapshotBehavior>("Thumbnail");
        public static readonly DependencyProperty FilePathProperty = PropDpEx.Register<SnapshotBehavior>("FilePath");
        /// <summary>
        /// The thumbnail thread sets this width-to-height ratio before the UI callback reads it. A
        /// 320×180 thumbnail gives 1.777…, and a zero-height bitmap gives 1.
        /// </summary>
        private double _aspectRatio;

        public FrameworkElement Host
        {
            get { return (FrameworkElement) GetValue(HostProperty); }
            set { SetValue(HostProperty, value); }
        }

        public Image Thumbnail
        {
            get { return (Image) GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        public string FilePath
        {
            get { return (string) GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        public SnapshotBehavior() : base(FilePathProperty, ThumbnailProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            // DataContext must be a VideoFile; any other object makes the cast throw.
            var mediaFile = (VideoFile) AssociatedObject.DataContext;
            return FillSnapshot(mediaFile);
        }

        private IDisposable FillSnapshot(VideoFile mediaFile)
        {
            CompositeTrack disp = new CompositeTrack();
            // A private event-loop thread keeps shell thumbnail extraction off the UI thread. It
            // is added to disp at the end so that disposing the result also releases the thread.
            EventLoopScheduler loopScheduler = new EventLoopScheduler();
            var mediaPath = mediaFile.Path;
            // StartWith covers a border that is already loaded. Where drops sizes whose integer
            // part is zero, such as 0.6 by 40. Take(1) makes sure the thumbnail is produced only
            // once.
            AssociatedObject.ObserveLoaded()
                .Select(it => new Size(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight))
                .StartWith(new Size(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight))
                .Where(it => (int) it.Width != 0 && (int) it.Height != 0)
                .Delay(TimeSpan.FromMilliseconds(0))
                .ObserveOnSafe(loopScheduler)
                .Take(1)
                .Select(_ =>
                {
                    // The shell file and the bitmap are disposed once the bytes have been copied
                    // out, so no GDI object leaves the background thread.
                    using (var shellFile = ShellFile.FromFilePath(mediaPath))
                    using (var bmp = shellFile.Thumbnail.Bitmap)
                    {
                        // Guards the division against a zero-height bitmap.
                        if (bmp.Height == 0)
                        {
                            _aspectRatio = 1;
                        }
                        else
                        {
                            _aspectRatio = bmp.Width / (double) bmp.Height;
                        }

                        using (var ms = new MemoryStream())
                        {
                            // Encodes as BMP because Convert decodes with BmpBitmapDecoder. Only
                            // the plain byte array crosses back to the UI context.
                            bmp.Save(ms, ImageFormat.Bmp);
                            return ms.ToArray();
                        }
                    }
                }, e => e.Log())
                .ObserveOnSafe(SynchronizationContext.Current)
                .CombineLatestRight(Observable.Return(mediaFile), (thumb, media) => new {thumb, media})
                .Subscribe(it =>
                {
                    Thumbnail.Source = Convert(it.thumb);
                    // Loading is cleared only after the image source is set. The aspect ratio is
                    // passed on from the value the background step stored.
                    it.media.Loading = false;
                    it.media.SetAspect(_aspectRatio);
                }, e => e.Log(), disp);
            // Sizes are ignored while the border is collapsed to zero. Throttle keeps only the
            // last change of a burst that arrives within 1 ms.
            Host.ObserveSizeChanged()
                .Where(_ => (int) AssociatedObject.ActualHeight != 0 && (int) AssociatedObject.ActualWidth != 0)
                .Throttle(TimeSpan.FromMilliseconds(1))
                .ObserveOnSafe(SynchronizationContext.Current)
                .FinallySafe(() => { Thumbnail.Source = null; }, e => e.Log())
                .Subscribe(_ =>
                    {
                        // Waits for the next rendering callback so that Host.ActualHeight reflects
                        // the finished layout before it is passed to the file.
                        CompositionTargetEx.ObserveRenderingCall()
                            .Take(1)
                            .Subscribe(__ => { mediaFile.SetHeight(Host.ActualHeight); }, e => e.Log(), disp);
                    }, e => e.Log(),
                    disp);
            disp.Add(loopScheduler);
            return disp;
        }

        /// <summary>
        /// Decodes BMP bytes into a frozen bitmap that can be used across threads. On a decode
        /// error it logs and returns null, which leaves the image empty.
        /// </summary>
        private ImageSource Convert(byte[] bytes)
        {
            using (MemoryStream byteStream = new MemoryStream(bytes))
            {
                try
                {
                    // OnLoad reads all pixels at once, so disposing byteStream after this block
                    // does not affect the returned image.
                    BitmapDecoder bmpDecoder = new BmpBitmapDecoder(
                        byteStream,
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.OnLoad);
                    // Only the first frame is used, since a BMP holds a single image.
                    BitmapSource bmpSource = bmpDecoder.Frames[0];
                    bmpSource.Freeze();
                    // Copies the frozen frame into a WriteableBitmap and freezes that as well, so
                    // the result is read-only and not tied to the decoder.
                    var wrBmp = new WriteableBitmap(bmpSource);
                    wrBmp.Freeze();
                    return wrBmp;
                }
                catch (Exception e)
                {
                    e.Log();
                    return null;
                }
            }
        }
    }
}
