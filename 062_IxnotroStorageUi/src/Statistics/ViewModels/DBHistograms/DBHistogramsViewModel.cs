/*
 * Keeps a displayed list of zone histograms in step with a source stream and offers an export
 * command for the list as shown. Each emitted array replaces the list with copies whose Time is
 * converted to local time. The export result is built from the list at the moment of the request.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = Ixnotro.Storage.Ui.Results.DBHistogramsViewModel.Result;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.DBHistograms
{
    internal class DBHistogramsViewModel
    {
        public SubjectCommand<object> ExportCommand { get; }

        public ObservableCollection<ZoneHistogram> Histograms { get; }

        private readonly IObservable<ZoneHistogram[]> _observeHistograms;

        public DBHistogramsViewModel(IObservable<ZoneHistogram[]> observeHistograms)
        {
            _observeHistograms = observeHistograms;
            Histograms = new ObservableCollection<ZoneHistogram>();
            ExportCommand = new SubjectCommand<object>();
        }

        public IObservable<Result> Start(Id<ICoreChannelConfigModel> channelId)
        {
            var h = _observeHistograms
                .DoSafe(hist =>
                {
                    Histograms.Clear();
                    // New objects are built rather than editing the incoming ones, so converting
                    // Time leaves the source array's items unchanged.
                    Histograms
                        .AddRange(hist
                            .Select(it => new ZoneHistogram
                            {
                                RuleName = it.RuleName,
                                Time = it.Time.ToLocalTime(),
                                RuleGuid = it.RuleGuid,
                                CounterHistogram = it.CounterHistogram,
                                LifetimeHistogram = it.LifetimeHistogram,
                            }))
                        ;
                    ExportCommand.SetCanExecute(Histograms.Any());
                }, e => e.Log());

            // Exported histograms are therefore in local time, unlike the emitted originals. Each
            // source emission yields one skip result, and export is enabled only while the list is
            // non-empty.
            return Result.Merge(
                h.Select(_ => Result.SkipReturn()),
                ExportCommand.Select(_ => Result.ReturnWithExport(Histograms.ToArray()))
            );
        }

        private void Match(ZoneHistogram[] export)
        {
        }
    }
}
