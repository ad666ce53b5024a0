/*
 * Collects frame messages from any thread and publishes them in five-second batches, each batch
 * being the distinct messages joined by newlines. Empty windows produce nothing.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Loggers;
using UtilsDisposables;

namespace Player.Playback
{
    public sealed class OnFrameLogger
    {
        ISubject<string> _subjMessage { get; } = new Subject<string>();

        public IObservable<string> ObserveMessage =>
            _subjMessage
            .Buffer(TimeSpan.FromSeconds(5))
            .Where(i => i.Count > 0)
            .Select(msg => String.Join(Environment.NewLine, msg.Distinct()), _ => LoggerEx.Log(_))
            ;

        public void LogFrame(string msg)
        {
            // Hands the message to the thread pool, so the caller returns without waiting on
            // subscribers.
            Task.Run(() =>
            {
                _subjMessage.OnNext(msg);
            });
        }
    }
}
