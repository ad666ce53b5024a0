/*
 * Wraps a single recent events presenter, created once with the service and scheduler. Start runs
 * it on the given content presenter and maps every result to SkipReturn. Repeated Start calls
 * reuse that same presenter.
 */
using System;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Interfaces;
using DravoDor.Results;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Timers;
using PanelRecentEvents;
using PanelRecentEvents.Results;
using RecentEventsPresenter = PanelRecentEvents.RecentEventsPresenter;
using UtilsCommon;
using UtilsDisposables;

namespace DravoDor.Windows.Presenters
{
    class RecentEventsObserver
    {
        private readonly RecentEventsPresenter _recentEventsPresenter;

        public RecentEventsObserver(ILorvetiaService service, IScheduler ctx)
        {
            // The presenter is built once here, so every Start call shares it.
            _recentEventsPresenter = new RecentEventsPresenter(service, ctx);
        }

        public IObservable<PanelsResult.Result> Start(IContentPresenter eventsPresent)
        {
            return _recentEventsPresenter
                .Start(eventsPresent)
                .Select(it => it.Match(_ => PanelsResult.Result.SkipReturn()));
        }
    }
}
