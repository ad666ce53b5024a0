/*
 * Base for state machines that publish a state only after an optional check, run on a given
 * scheduler.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Loggers;
using UtilsCommon;

namespace Ixnotro.Communication.Rest
{
    abstract class WorkerStatesBase<T>
    {
        /// <summary>
        /// With a replay size of one, a new subscriber gets the most recently switched state.
        /// </summary>
        protected readonly ISubject<T> _subjExternalSwitch = new ReplaySubject<T>(1);

        protected void Switch(IScheduler ctx, T s, Func<bool>? cond = null)
        {
            LoggerEx.LogDebug1("Switch state machine " + s?.ToString());

            // The condition is evaluated on ctx when the action runs, not when it is queued. A
            // null condition means switch anyway.
            ctx.Invoke(() =>
            {
                if (cond?.Invoke() ?? true)
                {
                    _subjExternalSwitch.OnNext(s);
                }
            }, e => LoggerEx.Log(e));
        }
    }
}
