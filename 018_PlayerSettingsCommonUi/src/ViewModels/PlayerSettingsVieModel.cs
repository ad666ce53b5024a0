/*
 * Holds the state the player settings control binds to: a hardware toggle and a Permitted flag.
 * Permitted starts as true and is recomputed from each permissions array pushed through Start.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Windows;
using Ixnotro.Core.Interfaces.Permissions;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Player.Settings.Common.Ui.ViewModels
{
    class PlayerSettingsVieModel: DependencyObject
    {
        public static readonly DependencyProperty UseHardwareProperty = PropDpEx.Register(nameof(UseHardware));

        public bool UseHardware
        {
            get => (bool)GetValue(UseHardwareProperty);
            set => SetValue(UseHardwareProperty, value);
        }

        public static readonly DependencyProperty PermittedProperty = PropDpEx.Register(nameof(Permitted), true);
        public bool Permitted
        {
            get => (bool)GetValue(PermittedProperty);
            set => SetValue(PermittedProperty, value);
        }

        internal IObservable<Unit?> Start(IObservable<LocationPermissionFlags[]> obsPerm)
        {
            return SafeEx.Select(obsPerm, p =>
            {
                // Permitted is true only when the latest array contains LoadRecorderSettings, so
                // an empty array sets it to false.
                Permitted = p.Contains(LocationPermissionFlags.LoadRecorderSettings);
                return default(Unit?);
            }, e => e.Log());
        }
    }
}
