/*
 * Publishes state switches through a subject that replays the last state to new subscribers.
 */
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Loggers;
using UtilsCommon;

namespace Ixnotro.Cmmunication.Rest
{
	internal abstract class WorkerStatesBase<T>
	{
		protected readonly ISubject<T> _subjExternalSwitch = new ReplaySubject<T>(1);

		protected void Switch(IScheduler ctx, T s, System.Func<bool> cond)
		{
			ctx.Invoke(
				() =>
				{
					// A null condition counts as true; it is checked on ctx when the action runs,
					// not when Switch is called.
					if (cond?.Invoke() ?? true)
						_subjExternalSwitch.OnNext(s);
				}, e => LoggerEx.Log(e));
		}
		
	}
}
