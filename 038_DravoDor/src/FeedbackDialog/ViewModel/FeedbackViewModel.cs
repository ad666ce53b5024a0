/*
 * A dependency-object view model whose Start returns what Result.Merge yields when called with no
 * streams.
 */
using System;
using System.Reactive;
using System.Windows;
using DravoDor.Results;
using Result = DravoDor.Results.FeedbackViewModel.Result;

namespace DravoDor.FeedbackDialog.ViewModel
{
	class FeedbackViewModel : DependencyObject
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
