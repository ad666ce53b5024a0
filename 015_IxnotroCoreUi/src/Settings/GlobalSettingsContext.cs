/*
 * Shows a GlobalSettingsControl bound to a new GlobalSettingsViewModel through the given
 * presenter. The view model is fed the engine's global config, and each update maps to a skip. The
 * presenter's outcome becomes either a config result or a cancel. Merging both streams lets only
 * that outcome reach the caller.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Core.Ui.Settings.Views;
using Ixnotro.Core.Ui.Settings.Views.Controls;
using Ixnotro.Core.Ui.Settings.ViewModels;

using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Ui.Results;
using Ixnotro.Core.Interfaces;
using UtilsDisposables;
using static Loggers.LoggerEx;

namespace Ixnotro.Core.Ui.Settings
{
    
    public class GlobalSettingsContext : IGeneralSettings
    {
        
        private readonly ILorvetiaEngine _engine;

        public GlobalSettingsContext(ILorvetiaEngine engine)
        {
            _engine  = engine;
        }

        public IObservable<SettingsResult.Result> Start(ICommonSettingsPresenter iPresenter)
        {
            var tracker = new CompositeTrack();

            var viewModel = new GlobalSettingsViewModel();
            var control   = new GlobalSettingsControl {DataContext = viewModel};

            // The first branch reads the view model's current edits at the moment the presenter
            // reports; null results are dropped.
            var returnObs   = iPresenter.Show(control).Select(p => p.Match(
                        _ => SettingsResult.Result.ReturnWithConf(viewModel.GetResults()),
                        _ => SettingsResult.Result.ReturnWithCancel(default(System.Reactive.Unit))
                ), e => e.Log()).Where(i => i != null);

            var stateObs = viewModel.Start(_engine.GetGlobalConfig()).Select(i => i.Match(
                con => SettingsResult.Result.SkipReturn()

                ), e => e.Log());

            return SettingsResult.Result.Merge(stateObs, returnObs);
        }
    }
}
