/*
 * Result for the config migrator presenter, with two cases: close, which carries a Unit, and skip.
 * Callers read a result through Match. Merge combines several result streams and drops every skip.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Service.Manager.Results
{
	public class ConfigMigratorPresenter
	{
		public abstract class Result
		{
			public abstract T Match<T>(Func<Unit, T> close);

			public static IObservable<Result> Merge(params IObservable<Result>[] param)
			{
				return Observable.Merge(param).Where(it => !(it is SkipResult)) ;
			}

			public static Result SkipReturn()
			{
				return new SkipResult ();
			}

			public static Result ReturnWithClose(Unit close)
			{
				return new CloseResult (close);
			}

			public class SkipResult : Result
			{
				public override T Match<T>(Func<Unit, T> close)
				{
					// A skip calls no handler and returns default(T), which is null when T is a
					// reference type.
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

				public override T Match<T>(Func<Unit, T> close)
				{
					return close (_close);
				}
			}
		}
	}
}
