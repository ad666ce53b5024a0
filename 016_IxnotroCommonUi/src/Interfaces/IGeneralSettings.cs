/*
 * Starts a settings flow with a presenter and emits settings outcomes as an observable.
 */
using System;
using System.Windows;
using Ixnotro.Common.Ui.Results;

namespace Ixnotro.Common.Ui.Interfaces
{
    public interface IGeneralSettings
    {
        IObservable<SettingsResult.Result> Start(ICommonSettingsPresenter iPresenter);
    }
}
