/*
 * Result for the service manager view model, with six cases: close, start, stop, restart, install
 * and skip. Each non-skip case carries a Unit. Match takes one handler per non-skip case and calls
 * only the handler for its own case. This lets a caller handle every command in a single call with
 * no type checks. Merge joins several command streams and removes skips.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Service.Manager.Results
{
	class ServiceManagerViewModel
    {
		public abstract class Result
        {
			/// <summary>
			/// Each handler must be given even when the caller ignores that case; a skip calls none
			/// of them.
			/// </summary>
			public abstract T Match<T>(Func<Unit, T> close, Func<Unit, T> start, Func<Unit, T> stop, Func<Unit, T> restart, Func<Unit, T> install);

			public static IObservable<Result> Merge(params IObservable<Result>[] param)
			{
				// A skip lets an input produce no command; filtering here means subscribers see
				// only the five real commands.
				return Observable.Merge(param).Where(it => !(it is SkipResult)) ;
			}

			public static Result SkipReturn()
			{
				return new SkipResult ();
			}

			/// <summary>
			/// The factory methods return the base Result type, so callers never depend on the
			/// concrete case classes.
			/// </summary>
			public static Result ReturnWithClose(Unit close)
			{
				return new CloseResult (close);
			}

			public static Result ReturnWithStart(Unit start)
			{
				return new StartResult (start);
			}

			public static Result ReturnWithStop(Unit stop)
			{
				return new StopResult (stop);
			}

			public static Result ReturnWithRestart(Unit restart)
			{
				return new RestartResult (restart);
			}

			public static Result ReturnWithInstall(Unit install)
			{
				return new InstallResult (install);
			}

			public class SkipResult : Result
			{
				public override T Match<T>(Func<Unit, T> close, Func<Unit, T> start, Func<Unit, T> stop, Func<Unit, T> restart, Func<Unit, T> install)
				{
					// Skip returns default(T), so a caller that calls Match on an unfiltered skip
					// gets null or zero and no handler runs.
					return default (T);
				}
			}

			public class CloseResult : Result
			{
				readonly Unit _close;

				public CloseResult(Unit close)
				{
					_close = close;
				}

				public override T Match<T>(Func<Unit, T> close, Func<Unit, T> start, Func<Unit, T> stop, Func<Unit, T> restart, Func<Unit, T> install)
				{
					// The handler is passed the stored Unit, so every handler is called with a
					// Unit argument.
					return close (_close);
				}
			}

			public class StartResult : Result
			{
				readonly Unit _start;

				public StartResult(Unit start)
				{
					_start = start;
				}

				public override T Match<T>(Func<Unit, T> close, Func<Unit, T> start, Func<Unit, T> stop, Func<Unit, T> restart, Func<Unit, T> install)
				{
					return start (_start);
				}
			}

			public class StopResult : Result
			{
				readonly Unit _stop;

				public StopResult(Unit stop)
				{
					_stop = stop;
				}

				public override T Match<T>(Func<Unit, T> close, Func<Unit, T> start, Func<Unit, T> stop, Func<Unit, T> restart, Func<Unit, T> install)
				{
					return stop (_stop);
				}
			}

			public class RestartResult : Result
			{
				readonly Unit _restart;

				public RestartResult(Unit restart)
				{
					_restart = restart;
				}

				public override T Match<T>(Func<Unit, T> close, Func<Unit, T> start, Func<Unit, T> stop, Func<Unit, T> restart, Func<Unit, T> install)
				{
					return restart (_restart);
				}
			}

			public class InstallResult : Result
			{
				readonly Unit _install;

				public InstallResult(Unit install)
				{
					_install = install;
				}

				public override T Match<T>(Func<Unit, T> close, Func<Unit, T> start, Func<Unit, T> stop, Func<Unit, T> restart, Func<Unit, T> install)
				{
					// Install uses the fifth handler parameter, the same position as in the
					// abstract signature.
					return install (_install);
				}
			}
        }
    }
}
