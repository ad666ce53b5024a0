/*
 * Result for the migration view model, with two cases: done, which carries a Unit, and skip. Match
 * runs the done handler only for a done result.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Service.Manager.Results
{
	class MigrationViewModel
	{
		public abstract class Result
		{
			public abstract T Match<T>(Func<Unit, T> done);

			public static IObservable<Result> Merge(params IObservable<Result>[] param)
			{
				// Skip results are filtered out here, so subscribers of a merged stream only ever
				// see done results.
				return Observable.Merge(param).Where(it => !(it is SkipResult)) ;
			}

			public static Result SkipReturn()
			{
				return new SkipResult ();
			}

			public static Result ReturnWithDone(Unit done)
			{
				return new DoneResult (done);
			}

			public class SkipResult : Result
			{
				public override T Match<T>(Func<Unit, T> done)
				{
					return default (T);
				}
			}

			public class DoneResult : Result
			{
				readonly Unit _done;

				public DoneResult(Unit done)
				{
					_done = done;
				}

				public override T Match<T>(Func<Unit, T> done)
				{
					return done (_done);
				}
			}
		}
	}
}
