/*
 * Extends the single-line rule with a tailgating flag that a binding can set through
 * SetTailgatingCommand. Drawing, selection and enabling are all inherited from LineViewModel.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ShapesControl.ViewModels;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public class TripWireViewModel : LineViewModel
    {
        #region Properties

        public bool Tailgating { get => (bool)GetValue(TailgatingProperty); set => SetValue(TailgatingProperty, value); }

        public static readonly DependencyProperty TailgatingProperty = PropDpEx.Register<bool>();

        public ICommand SetTailgatingCommand { get; }

        #endregion

        #region Constructor

        public TripWireViewModel(Point start, Point stop, Directions direction, string name, int id, Guid guid, bool taigating, IObservableCommand<RuleViewModel> Select, IObservableCommand<RuleViewModel> Delete)
            : base(start, stop, direction, name, id, guid, Select, Delete)
        {
            // The starting flag is written through the property; the command below writes the same
            // dependency property.
            Tailgating = taigating;
            SetTailgatingCommand = new SimpleCommand<bool>(v =>
            {
                SetValue(TailgatingProperty, v);
            }, null);
        }

        #endregion
    }
}
