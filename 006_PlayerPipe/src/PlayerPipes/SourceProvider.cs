/*
 * Keeps the latest marked and pure source strings and republishes each new pure value. SetSource
 * hands the update to the injected scheduler and logs any exception it raises.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Ixnotro.Common;
using Loggers;
using UtilsCommon;

namespace Player.Pipe.PlayerPipes
{
    internal class SourceProvider
    {
        /// <summary>
        /// A replay buffer of one lets a late subscriber still receive the most recent pure source.
        /// </summary>
        private readonly ISubject<string> _subjLastPureSource = new ReplaySubject<string>(1);
        private readonly IScheduler _ctx;

        public string Marked { get; private set; }

        public string Pure { get; private set; }

        public IObservable<string> ObserveLastPureSource => _subjLastPureSource;

        public SourceProvider(IScheduler ctx)
        {
            _ctx = ctx;
        }

        public void SetSource(string marked, string pure)
        {
            _ctx.Invoke(() =>
                {
                    Marked = marked;
                    Pure = pure;

                    _subjLastPureSource.OnNext(pure);
                },
                e => { e.Log(); });
        }
    }
}
