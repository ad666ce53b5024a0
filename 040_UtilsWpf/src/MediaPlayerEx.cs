/*
 * Extension methods that expose MediaPlayer's buffering, open, end, failure and Changed events as
 * observables of their EventArgs. Each uses Observable.FromEventPattern, so the handler is
 * attached when a subscriber arrives and detached when that subscription is disposed. Nothing is
 * buffered or replayed, so events raised before subscribing are lost. Several subscribers mean
 * several handlers on the same player.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Media;

namespace UtilsWpf {
    public static class MediaPlayerEx {
        public static IObservable<EventArgs> ObserveBufferingStarted(this MediaPlayer source) {
            return Observable.FromEventPattern<EventHandler, EventArgs>(
                h => source.BufferingStarted += h,
                h => source.BufferingStarted -= h).Select(it => it.EventArgs);
        }

        public static IObservable<EventArgs> ObserveBufferingEnded(this MediaPlayer source) {
            return Observable.FromEventPattern<EventHandler, EventArgs>(
                h => source.BufferingEnded += h,
                h => source.BufferingEnded -= h).Select(it => it.EventArgs);
        }

        public static IObservable<EventArgs> ObserveMediaOpened(this MediaPlayer source) {
            return Observable.FromEventPattern<EventHandler, EventArgs>(
                h => source.MediaOpened += h,
                h => source.MediaOpened -= h).Select(it => it.EventArgs);
        }

        public static IObservable<EventArgs> ObserveMediaEnded(this MediaPlayer source) {
            return Observable.FromEventPattern<EventHandler, EventArgs>(
                h => source.MediaEnded += h,
                h => source.MediaEnded -= h).Select(it => it.EventArgs);
        }

        /// <summary>
        /// MediaFailed delivers ExceptionEventArgs, but the stream is typed as plain EventArgs, so
        /// subscribers must cast to reach ErrorException.
        /// </summary>
        public static IObservable<EventArgs> ObserveMediaFailed(this MediaPlayer source) {
            return Observable.FromEventPattern<EventHandler<ExceptionEventArgs>, EventArgs>(
                h => source.MediaFailed += h,
                h => source.MediaFailed -= h).Select(it => it.EventArgs);
        }

        /// <summary>
        /// Changed is the Freezable event that MediaPlayer inherits through Animatable; it fires
        /// when the object or its sub-properties change.
        /// </summary>
        public static IObservable<EventArgs> ObserveChanged(this MediaPlayer source) {
            return Observable.FromEventPattern<EventHandler, EventArgs>(
                h => source.Changed += h,
                h => source.Changed -= h).Select(it => it.EventArgs);
        }
    }
}
