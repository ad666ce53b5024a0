/*
 * Holds the weekly schedule as seven day rows, Monday through Sunday, all sharing one private
 * change command. Start exposes that command's emissions as a unit stream, which the recording
 * states merge into their own change streams.
 */
using Ixnotro.Common.Types;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;

using UtilsWpf;

using UtilsDisposables;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class ScheduleSettingsViewModel : DependencyObject
    {
        #region Public properties

        public ICollection<WeekDayViewModel> DaysCollection { get; }

        IObservableCommand<object> ChangeCmd { get; }
        #endregion

        #region Construction

        public ScheduleSettingsViewModel()
        {
            ChangeCmd = new SubjectCommand<object>();
            // Only Monday receives true as the third constructor argument; the other six receive
            // false.
            DaysCollection = new List<WeekDayViewModel>()
            {
                new WeekDayViewModel(WeekDays.Monday, ChangeCmd, true),
                new WeekDayViewModel(WeekDays.Tuesday, ChangeCmd, false),
                new WeekDayViewModel(WeekDays.Wednesday, ChangeCmd, false),
                new WeekDayViewModel(WeekDays.Thursday, ChangeCmd, false),
                new WeekDayViewModel(WeekDays.Friday, ChangeCmd, false),
                new WeekDayViewModel(WeekDays.Saturday, ChangeCmd, false),
                new WeekDayViewModel(WeekDays.Sunday, ChangeCmd, false)
            };
        }

        /// <summary>
        /// Emits a Unit each time any day row executes ChangeCmd.
        /// </summary>
        public IObservable<Unit> Start()
        {
            return new[]
            {
                ChangeCmd.Select(_ => Unit.Default)
            }.Merge();
        }
        #endregion
    }
}
