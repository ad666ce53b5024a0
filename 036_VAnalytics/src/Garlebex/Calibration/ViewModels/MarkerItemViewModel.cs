/*
 * Represents the calibration marker entry in the settings list as a single marker line between two
 * points. Selecting the entry both updates the shared selected state in the base class and
 * highlights the marker shape, while enabling affects only the shape.
 */
using System.Windows;
using ShapesControl.ViewModels;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public class MarkerItemViewModel : SettingsItemViewModel
    {
        #region Properties

        public MarkerShapeViewModel Shape { get; }
        public override string Title => "Calibration";
        #endregion

        #region Constructor

        public MarkerItemViewModel(int number, Point start, Point stop, string name, IObservableCommand<SettingsItemViewModel> selectCommand)
            : base(number, selectCommand)
        {
            // The shape's command has a CanExecute that always returns false, so clicking the
            // marker on the canvas never selects it; selection comes only from the settings entry.
            Shape = new MarkerShapeViewModel(start, stop, name, new SimpleCommand<ShapeViewModel>(_ => { }, _ => false));
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns a new one-element array on each call, holding the same shape instance.
        /// </summary>
        public MarkerShapeViewModel[] GetShapes() => new[] { Shape };

        public override void Select(bool v = true)
        {
            base.Select(v);
            Shape.Select(v);
        }

        /// <summary>
        /// The base class declares Enable as abstract, so this only toggles the shape.
        /// </summary>
        public override void Enable(bool v = true)
        {
            Shape.Enable(v);
        }

        #endregion
    }
}
