/*
 * Shows a settings view and reports an apply-or-cancel outcome through an observable.
 */
using System;
using System.Windows;
using Ixnotro.Common.Ui.Results;

namespace Ixnotro.Common.Ui.Interfaces
{
    public interface ICommonSettingsPresenter
    {
        IObservable<YesNoResult.Result> Show(FrameworkElement view);
    }
}
