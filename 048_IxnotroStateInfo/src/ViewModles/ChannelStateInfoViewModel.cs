/*
 * Builds one row of the channel state list, holding its id, name, state text, an error flag used
 * for colouring, a selection flag and a permission-filtered context menu. The menu starts from a
 * fixed map from permission flag to menu item, and that map is joined with the flags decoded from
 * the numeric permission value. Each menu item and the select command pass this channel's id to a
 * command supplied by the owner, so the owner handles every action.
 */
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Types;
using Player.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace Ixnotro.StateInfo.ViewModles
{
    public class ChannelStateInfoViewModel : DependencyObject
    {
        public string Id { get; }

        public string Name { get; }

        /// <summary>
        /// Set once in the constructor; StateName and IsError are both derived from it.
        /// </summary>
        private EVideoState _state;

        public string StateName { get { return _state.ToString(); } }

        /// <summary>
        /// Null while the channel has no state yet (Unknown), so the view can show an undetermined colour;
        /// afterwards, any state other than Normal counts as an error.
        /// </summary>
        public bool? IsError => _state == EVideoState.Unknown ? default(bool?) : _state != EVideoState.Normal; 

        public FastObservableCollection<MenuItemViewModel> MenuItems { get; }

        #region Selected notify property
        /// <summary>
        /// A dependency property, so bound views update when the owner changes which row is
        /// selected.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty = PropDpEx.Register<ChannelStateInfoViewModel, bool>();
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }
        #endregion Selected notify property

        public ICommand SelectCommand { get; }

        /// <summary>
        /// Maps each permission flag to the menu entry it unlocks; only entries whose key also
        /// appears in the decoded permissions reach MenuItems.
        /// </summary>
        readonly IReadOnlyDictionary<LocationPermissionFlags, MenuItemViewModel> _fmagsMap;

        public ChannelStateInfoViewModel(
            string id,
            string name,
            EVideoState state,
            uint perm,
            bool isUipass,
            IObservableCommand<string> openInfoCommand,
            IObservableCommand<string> openCalibrationCommand,
            IObservableCommand<string> openHeatmapCommand,
            IObservableCommand<string> observeAnalyticsProfiles,
            IObservableCommand<string> observeRecordingSettings,
            IObservableCommand<string> observeEventsSettings,
            IObservableCommand<string> Select)
        {
            this.Id = id;
            this.Name = name;
            this._state = state;
            var locPerm = LocationPermissionConverter.Convert(perm);

            this.MenuItems = new FastObservableCollection<MenuItemViewModel>();
            // The command parameter is ignored, and this row's own id is always forwarded, so the
            // owner decides how selection changes across rows.
            this.SelectCommand = new SimpleCommand<object>(_ => Select.Execute(id));

            // When isUipass is true the map is empty, so the join below matches nothing and the
            // menu stays empty whatever the permissions are.
            _fmagsMap = !isUipass ?
            new Dictionary<LocationPermissionFlags, MenuItemViewModel>
            {

                    [LocationPermissionFlags.Setting] = new MenuItemViewModel(Guid.Empty, "ChannelSettings", new SimpleCommand<object>(_ => openInfoCommand.Execute(id)), Unit.Default, "SettingsI"),
                    [LocationPermissionFlags.Record] = new MenuItemViewModel(Guid.Empty, "Recording", new SimpleCommand<object>(_ => observeRecordingSettings.Execute(id)), Unit.Default, "RecordingMenuIcon"),
                    [LocationPermissionFlags.SnapShot] = new MenuItemViewModel(Guid.Empty, "Snapshots", new SimpleCommand<object>(_ => observeEventsSettings.Execute(id)), Unit.Default, "SnapIcon"),
                    [LocationPermissionFlags.Calibration] = new MenuItemViewModel(Guid.Empty, "Calibration", new SimpleCommand<object>(_ => openCalibrationCommand.Execute(id)), Unit.Default, "CalibrationIcon"),
                    [LocationPermissionFlags.Heatmap] = new MenuItemViewModel(Guid.Empty, "HeatMap", new SimpleCommand<object>(_ => openHeatmapCommand.Execute(id)), Unit.Default, "HeatmapIcon"),
                    [LocationPermissionFlags.AnalyticsProfile] = new MenuItemViewModel(Guid.Empty, "AnalyticsProfiles", new SimpleCommand<object>(_ => observeAnalyticsProfiles.Execute(id)), Unit.Default, "AnalyticsProfilesIcon"),
            } : new Dictionary<LocationPermissionFlags, MenuItemViewModel>();

            // An inner join on the flag. For example, if locPerm holds Record and Heatmap, only
            // the Recording and HeatMap items are added, and flags in locPerm with no map entry
            // are dropped.
            MenuItems.AddRange(_fmagsMap.Join(locPerm, f => f.Key, p => p, (f,p) => f.Value));
        }
    }
}
