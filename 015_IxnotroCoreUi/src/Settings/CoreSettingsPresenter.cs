/*
 * Presenter for core settings whose Start returns an observable that completes at once without
 * emitting any value, so subscribers get only completion.
 */
using System;
using Ixnotro.Core.Ui.Settings.Views;
using Ixnotro.Core.Ui.Settings.Views.Controls;
using Ixnotro.Core.Ui.Settings.ViewModels;

using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Ui.Results;

using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using System.Windows;

namespace Ixnotro.Core.Ui.Settings
{
    public class CoreSettingsPresenter
    {
        internal IObservable<Unit> Start()
        {
            return Observable.Empty<Unit>();
        }
    }
}
