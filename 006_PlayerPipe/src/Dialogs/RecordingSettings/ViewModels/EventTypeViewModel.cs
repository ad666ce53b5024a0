/*
 * Represents one selectable single event type as a bindable row: a display name, the enum value, a
 * dependency-property checkbox state and the command the owning view model supplies to react to
 * check changes.
 */
using Ixnotro.Common.Models;

using System;
using System.Windows;
using System.Windows.Input;

using UtilsWpf;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class EventTypeViewModel : DependencyObject
    {
        #region Public properties

        public string Name { get; }

        public EventTypeModels Type { get; }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public ICommand CheckChangedCommand { get; }

        #endregion

        #region Data

        public static readonly DependencyProperty EnabledProperty = PropDpEx.Register(nameof(Enabled));

        #endregion

        #region Construction

        public EventTypeViewModel(
            EventTypeModels evType,
            bool enabled,
            ICommand checkChangedCommand)
        {
            CheckChangedCommand = checkChangedCommand;
            // Name is the enum member's name, so HumanDetected gives "HumanDetected".
            Name = evType.ToString();
            Enabled = enabled;
            Type = evType;
        }

        #endregion
    }
}
