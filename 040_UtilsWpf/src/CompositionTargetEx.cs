/*
 * Turns WPF's static CompositionTarget.Rendering event, which fires once per rendered frame, into
 * an observable of Unit; the handler is attached on subscribe and detached on dispose.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Media;

namespace UtilsWpf {
    public static class CompositionTargetEx {
        public static IObservable<Unit> ObserveRenderingCall() {
            return Observable.FromEventPattern(
                h => CompositionTarget.Rendering += h,
                h => CompositionTarget.Rendering -= h).Select(_ => Unit.Default);
        }
    }
}
