/*
 * Start returns whatever Result.Merge yields when it is called with no source streams.
 */
using System;
using System.Reactive;
using DravoDor.Results;
using Result = DravoDor.Results.FeedbackPresenter.Result;

namespace DravoDor.FeedbackDialog
{
	class FeedbackPresenter
	{
		void Match(Unit close)
		{
		}

		public IObservable<Result> Start()
		{
			return Result.Merge();
		}
	}
}
