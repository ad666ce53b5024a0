/*
 * Builds the player settings page for a common settings presenter and reports how it closes. Start
 * creates the control and its view model, binds them, and merges two streams into one result.
 * Subscribing to that result both feeds permission updates into the view model and waits for the
 * presenter's outcome.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Ui.Results;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Interfaces.Permissions;
using Loggers;
using Player.Settings.Common.Ui.ViewModels;
using Player.Settings.Common.Ui.Views;
using UtilsDisposables;

namespace Player.Settings.Common.Ui
{
    public class PlayerSettings : IGeneralSettings
    {
        readonly ICoreConfigManager _confgMngr;
        readonly IObservable<LocationPermissionFlags[]> _obsPermissions;

        public PlayerSettings(ICoreConfigManager confgMngr, IObservable<LocationPermissionFlags[]> obsPermissions)
        {
            _confgMngr = confgMngr;
            _obsPermissions = obsPermissions;
        }

        public IObservable<SettingsResult.Result> Start(ICommonSettingsPresenter iPresenter)
        {
            var yesNoView = new PlayerSettingsControl();
            var vModel = new PlayerSettingsVieModel();

            yesNoView.DataContext = vModel;

            // The view model's selector only ever returns null, so this filter drops every item
            // and the stream yields no results. It is merged in only so that subscribing also
            // applies permission changes.
            var startSettings =
                from _ in vModel.Start(_obsPermissions).Where(i => i != null)
                select SettingsResult.Result.SkipReturn();

            // The first case of the presenter's result maps to SkipReturn and the second to a
            // cancel result carrying Unit.Default.
            var yesNoResult =
                (from result in SafeEx.Select(iPresenter.Show(yesNoView),
                     p =>
                         p.Match(
                             _ => SettingsResult.Result.SkipReturn(),
                             _ => SettingsResult.Result.ReturnWithCancel(Unit.Default)),
                     e => e.Log())
                    .Where(i => i != null)
                 select result);

            return Observable.Merge(startSettings, yesNoResult);
        }
    }
}
