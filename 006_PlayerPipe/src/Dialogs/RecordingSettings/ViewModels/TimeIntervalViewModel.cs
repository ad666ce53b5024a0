/*
 * Represents one checkable time slot whose end is always one more than its start, with an Enabled
 * dependency property and a change command supplied by the owner.
 */
using System.Windows;
using System.Windows.Input;

using UtilsWpf;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class TimeIntervalViewModel : DependencyObject
    {
        #region Data

        public static readonly DependencyProperty EnabledProperty = PropDpEx.Register(nameof(Enabled));
        #endregion

        #region Public Properties

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public int From { get; }

        public int To { get; }

        public ICommand ChangeCommand { get; }
        #endregion

        #region Construction

        public TimeIntervalViewModel(int from, bool enabled, ICommand changeCommand)
        {
            From = from;
            // The slot spans one unit, so From 5 gives To 6.
            To = from + 1;
            Enabled = enabled;
            ChangeCommand = changeCommand;
        }

        #endregion
    }
}
