/*
 * Keeps a From/To date range as dependency properties and merges five commands into one stream of
 * results. Start sets the range to the day ending now and stores it as the last applied range in
 * locals that the command handlers share. Set-from and set-to only move a bound. Apply records the
 * current bounds as the new applied range and emits a result that carries them as a
 * DateFilterModel. Fill-cache and clear-cache put the bounds back to the last applied range, which
 * drops any unapplied edits. Every branch except apply emits a skip result.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using VideoArchive.Results;

namespace VideoArchive.ViewModels
{
    internal class DateFilterViewModel : DependencyObject

    {
        public static readonly DependencyProperty FromProperty = PropDpEx.Register<DateFilterViewModel>("From");
        public static readonly DependencyProperty ToProperty = PropDpEx.Register<DateFilterViewModel>("To");

        private void Match(DateFilterModel dateFilter)
        {
        }

        public DateTime From
        {
            get { return (DateTime) GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public DateTime To
        {
            get { return (DateTime) GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public IObservableCommand<object> ApplyFilterCommand { get; }
        public IObservableCommand<DateTime> SetFromCommand { get; }
        public IObservableCommand<DateTime> SetToCommand { get; }
        public IObservableCommand<object> ClearCacheCommand { get; }
        public IObservableCommand<object> FillCacheCommand { get; }

        public DateFilterViewModel()
        {
            ApplyFilterCommand = new SubjectCommand<object>();
            SetFromCommand = new SubjectCommand<DateTime>();
            SetToCommand = new SubjectCommand<DateTime>();
            ClearCacheCommand = new SubjectCommand<object>();
            FillCacheCommand = new SubjectCommand<object>();
        }

        public IObservable<Results.DateFilterViewModel.Result> Start()
        {
            // The default range is the day before now: at 10:00, From is 10:00 on the previous day
            // and To is 10:00 today.
            To = DateTime.Now;
            From = To - TimeSpan.FromDays(1);
            // These locals hold the last applied range for this Start call. The lambdas below
            // capture them, so apply writes them and the cache commands read them.
            var from = From;
            var to = To;
            // Setting a bound changes only the dependency property. The filter is not applied
            // until ApplyFilterCommand fires.
            var fromObs = SetFromCommand
                .DoSafe(it => { From = it; }, e => e.Log());
            var toObs = SetToCommand
                .DoSafe(it => { To = it; }, e => e.Log());
            var fillCacheObs = FillCacheCommand
                .Select(it =>
                {
                    // Goes through SetValue with the captured range, so bounds edited but never
                    // applied go back to what the last apply (or Start) set.
                    SetValue(FromProperty, from);
                    SetValue(ToProperty, to);
                    return Results.DateFilterViewModel.Result.SkipReturn();
                }, e => e.Log());
            var clearCacheObs = ClearCacheCommand
                .Select(it =>
                {
                    SetValue(FromProperty, from);
                    SetValue(ToProperty, to);
                    return Results.DateFilterViewModel.Result.SkipReturn();
                }, e => e.Log());
            var applyFilterObs = ApplyFilterCommand
                .Select(_ =>
                {
                    // Records the applied bounds before emitting, so a later fill or clear cache
                    // restores exactly this range.
                    from = From;
                    to = To;
                    return Results.DateFilterViewModel.Result.ReturnWithDateFilter(new DateFilterModel(From, To));
                }, e => e.Log());
            // All five streams feed one observable, so a single subscriber sees every command.
            // Only the apply branch carries a filter model.
            return Results.DateFilterViewModel.Result.Merge(fillCacheObs,
                clearCacheObs,
                fromObs.Select(_ => Results.DateFilterViewModel.Result.SkipReturn()),
                toObs.Select(_ => Results.DateFilterViewModel.Result.SkipReturn()),
                applyFilterObs);
        }
    }
}
