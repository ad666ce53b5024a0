/*
 * Base for the entries in the calibration settings list (ROI, calibration marker, rules). It holds
 * the entry's position number, the shared select command and the selected state. That state is
 * both a dependency property for bindings and a replay stream for code that observes it.
 * Subclasses extend Select and Enable to act on their shapes or child groups.
 */
using System;
using System.Reactive.Subjects;
using System.Windows;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public abstract class SettingsItemViewModel : DependencyObject
    {
        #region Properties

        public static readonly DependencyProperty SelectedProperty = PropDpEx.Register<bool>();

        public IObservableCommand<SettingsItemViewModel> SelectCommand { get; }
        /// <summary>
        /// The setter is protected, so outside code changes selection through Select, which also
        /// updates the stream.
        /// </summary>
        public bool Selected { get => (bool)GetValue(SelectedProperty); protected set => SetValue(SelectedProperty, value); }

        /// <summary>
        /// Keeps only the latest value and starts empty, so subscribers receive nothing until the
        /// first Select call.
        /// </summary>
        private readonly ISubject<bool> _subjSelected = new ReplaySubject<bool>(1);
        public IObservable<bool> ObserveSelected => _subjSelected;
        public int Number { get; }
        public abstract string Title { get; }

        #endregion

        #region Constructor

        public SettingsItemViewModel(int number, IObservableCommand<SettingsItemViewModel> selectCommand)
        {
            SelectCommand = selectCommand;
            Number = number;
        }

        #endregion

        #region Public methods

        public virtual void Select(bool v = true)
        {
            // The stream is updated before the property, so observers see the new value slightly
            // before binding handlers do.
            _subjSelected.OnNext(v);
            SetValue(SelectedProperty, v);
        }

        public abstract void Enable(bool v = true);

        #endregion
    }
}
