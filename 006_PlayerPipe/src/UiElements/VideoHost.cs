/*
 * Hosts the video display, with the renderer, a loading flag and a metadata panel exposed as
 * dependency properties for the control's template to show. The control owns one BufferInfo,
 * created with the frame-log callback and registered in _disposables. SetFrame writes incoming
 * frames into that buffer. Each player type that Run receives produces a new renderer from
 * RendererFactory that reads the same buffer. Unloaded clears _disposables, the collection holding
 * the buffer.
 */
using Ixnotro.Common.Types;
using Loggers;
using VeldaNia;
using Player.Pipe;
using Player.Pipe.PlayerPipes;
using System;
using System.Reactive.Concurrency;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UtilsDisposables;
using UtilsWpf;

namespace Player.Pipe.UiElements
{
    class VideoHost : System.Windows.Controls.Control
    {
        public  IRenderer ImageHost
        {
            get { return (IRenderer)GetValue(ImageHostProperty); }
            set { SetValue(ImageHostProperty, value); }
        }
        public bool Loading
        {
            get { return (bool)GetValue(LoadingProperty); }
            set { SetValue(LoadingProperty, value); }
        }

        public Panel MetaHost
        {
            get { return (Panel)GetValue(MetaHostProperty); }
            set { SetValue(MetaHostProperty, value); }
        }

        public static readonly DependencyProperty MetaHostProperty = 
            PropDpEx.Register(nameof(MetaHost));
        public static readonly DependencyProperty LoadingProperty = PropDpEx.Register(nameof(Loading));
        public static readonly DependencyProperty ImageHostProperty = PropDpEx.Register(nameof(ImageHost));

        readonly CompositeTrack _disposables;
        readonly Action<string> _frameLog;
        private IScheduler _ctx;

        BufferInfo _buff;

        public VideoHost(Action<string> frameLog)
        {
            _disposables = new CompositeTrack();
            _buff = _disposables.AddNew(new BufferInfo(frameLog));
            Loaded += VideoHost_Loaded;
            Unloaded += VideoHost_Unloaded;
            _frameLog = frameLog;
        }

        /// <summary>
        /// Returns the subscription for the caller to dispose. Because ImageHost is a dependency
        /// property, the player-type sequence has to emit on the thread that owns this control.
        /// </summary>
        public IDisposable Run(IObservable<PlayerTypeIpc> observePlayerType)
        {
            RendererFactory fact=new RendererFactory();
            return observePlayerType
                .Subscribe(
                    i =>
                    {
                        ImageHost = fact.CreateRenderer(i,_buff,_frameLog);
                    },
                    e => LoggerEx.Log(e));

        }

        private void VideoHost_Loaded(object sender, RoutedEventArgs eargs)
        {
            // The scheduler is built only on the first load, from the UI thread's context.
            if (_ctx == null)
            {
                _ctx = new SynchronizationContextScheduler(SynchronizationContext.Current);
            }
        }

        private void VideoHost_Unloaded(object sender, RoutedEventArgs e)
        {
            _disposables.Clear();
        }

        public void SetFrame(PlayerPipes.OutputFrame frame)
        {
            try
            {
                // Exceptions from the buffer are written to frameLog as text instead of reaching
                // the frame producer.
                _buff?.SetFrame(frame);
            }
            catch(Exception ex)
            {
                _frameLog(ex.ToString());
            }
        }
    }
}
