/*
 * Opens the channel wizard in a dialog and turns its outcome into one result. Start wires a fresh
 * control and view model, shows the window through the content presenter, and returns a sequence
 * that ends with the first outcome.
 */
using System;
using BrandContract;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Loggers;
using Player.Pipe.Dialogs.ConfigWizard.Views;
using Player.Pipe.Dialogs.ConfigWizard.ViewModels;
using Player.Results;
using ConfigWizardViewModel = Player.Pipe.Dialogs.ConfigWizard.ViewModels.ConfigWizardViewModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using UtilsCommon;
using UtilsWpf;
using VAnalytics.CYVIVIA;
using static Player.Results.ConfigWizardPresenter;
using static Player.Results.ConfigWizardPresenter.Result;

namespace Player.Pipe.Dialogs.ConfigWizard;

public class ConfigWizardPresenter
{
    private void Match(Unit done, Unit calibrate)
    {
    }

    public IObservable<Result> Start(IContentPresenter iPresenter, IServiceResources serviceResources, IVaModule CyviviaModule)
    {
        var control = new ConfigWizardControl();
        var dlg = new DialogWindow { Content = control };
        dlg.Title = Application.Current.TryFindResource("ChannelWizard")?.ToString();

        // The view model gets the window's Close method so it can dismiss the dialog itself.
        var viewModel = new ConfigWizardViewModel(serviceResources, dlg.Close);
        control.DataContext = viewModel;
        iPresenter.Show(dlg, true, false);

        // Take(1) keeps whichever comes first: the window closing, reported as Done, or the view
        // model's result, mapped to Done or Calibrate. The finally step then asks the presenter to
        // close the dialog and logs any failure.
        return Observable.Merge(
                        dlg.ObserveClosed().Select(_ => ReturnWithDone(Unit.Default)),
                        viewModel.Start(CyviviaModule).Select(it => it.Match(ReturnWithDone, ReturnWithCalibrate))
                    )
                    .Take(1)
                    .FinallySafe(
                            () => { iPresenter.Close(dlg, null); },
                            e => e.Log()
                    );
    }
}
