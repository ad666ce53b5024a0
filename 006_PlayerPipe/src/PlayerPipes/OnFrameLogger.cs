/*
 * Collects frame log messages and releases them in 5-second batches. LogFrame pushes each message
 * into a subject from a thread-pool task, and ObserveMessage buffers them, skips empty windows and
 * joins the distinct lines with newlines.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Loggers;
using UtilsDisposables;

namespace Player.Pipe.PlayerPipes
{
    public sealed class OnFrameLogger
    {
        public void LogFrame(string msg)
        {
            Task.Run(() =>
            {
                _subjMessage.OnNext(msg);
            });
        }

        ISubject<string> _subjMessage { get; } = new Subject<string>();

        /// <summary>
        /// Each read of this property builds a new buffered pipeline over the same subject.
        /// </summary>
        public IObservable<string> ObserveMessage =>_subjMessage
                .Buffer(TimeSpan.FromSeconds(5))
                .Where(i => i.Count > 0)
                .Select(msg => string.Join(Environment.NewLine,msg.Distinct()), e => LoggerEx.Log(e));
    }
}
