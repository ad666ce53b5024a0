/*
 * Holds one weekday's state for the recording settings dialog: a checked flag and a fixed list of
 * 24 interval view models that all receive the same change command. Deriving from DependencyObject
 * lets IsChecked take part in WPF binding and ties each instance to the thread that created it.
 */
namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using Ixnotro.Common.Types;
    using UtilsCommon;
    using UtilsWpf;

    internal class WeekDayViewModel : DependencyObject
    {
        /// <summary>
        /// Registered by name through a helper; the name must match the IsChecked wrapper below so
        /// GetValue and SetValue reach the same property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = PropDpEx.Register(nameof(IsChecked));

        public WeekDayViewModel(WeekDays day, ICommand onChangeCmd, bool isChecked)
        {
            // Builds 24 entries numbered 0 to 23 in order, so each entry's list position equals
            // its number; entries 8 through 15 start with true and all others with false, giving
            // eight initially set entries per day.
            EnabledTime = new List<TimeIntervalViewModel>
                          {
                                  new TimeIntervalViewModel(0, false, onChangeCmd),
                                  new TimeIntervalViewModel(1, false, onChangeCmd),
                                  new TimeIntervalViewModel(2, false, onChangeCmd),
                                  new TimeIntervalViewModel(3, false, onChangeCmd),
                                  new TimeIntervalViewModel(4, false, onChangeCmd),
                                  new TimeIntervalViewModel(5, false, onChangeCmd),
                                  new TimeIntervalViewModel(6, false, onChangeCmd),
                                  new TimeIntervalViewModel(7, false, onChangeCmd),
                                  new TimeIntervalViewModel(8, true, onChangeCmd),
                                  new TimeIntervalViewModel(9, true, onChangeCmd),
                                  new TimeIntervalViewModel(10, true, onChangeCmd),
                                  new TimeIntervalViewModel(11, true, onChangeCmd),
                                  new TimeIntervalViewModel(12, true, onChangeCmd),
                                  new TimeIntervalViewModel(13, true, onChangeCmd),
                                  new TimeIntervalViewModel(14, true, onChangeCmd),
                                  new TimeIntervalViewModel(15, true, onChangeCmd),
                                  new TimeIntervalViewModel(16, false, onChangeCmd),
                                  new TimeIntervalViewModel(17, false, onChangeCmd),
                                  new TimeIntervalViewModel(18, false, onChangeCmd),
                                  new TimeIntervalViewModel(19, false, onChangeCmd),
                                  new TimeIntervalViewModel(20, false, onChangeCmd),
                                  new TimeIntervalViewModel(21, false, onChangeCmd),
                                  new TimeIntervalViewModel(22, false, onChangeCmd),
                                  new TimeIntervalViewModel(23, false, onChangeCmd)
                          };

            OnChangeCmd = onChangeCmd;
            // The label is cut from the enum member's text with Take(0, 3) and is fixed once
            // construction ends.
            Name = day.ToString().Take(0, 3);
            Day = day;
            IsChecked = isChecked;
        }

        public WeekDays Day { get; }

        public bool IsChecked
        {
            // The cast assumes the registered property holds a bool.
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// This is the same command instance that every entry in EnabledTime received.
        /// </summary>
        public ICommand OnChangeCmd { get; }

        public string Name { get; }

        public List<TimeIntervalViewModel> EnabledTime { get; }
    }
}
