/*
 * Represents the region-of-interest entry in the settings list as a single polygon shape built
 * from the given frame points. Selection updates the base state and highlights the polygon;
 * enabling only affects the polygon.
 */
using System.Windows;
using ShapesControl.ViewModels;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public class RoiItemViewModel : SettingsItemViewModel
    {
        #region Properties

        public RoiShapeViewModel Shape { get; }
        public override string Title => "ROI";

        #endregion

        #region Constructor

        public RoiItemViewModel(int number, Point[] frame, IObservableCommand<SettingsItemViewModel> selectCommand)
            : base(number, selectCommand)
        {
            // The shape gets a null name and a command that can never execute, so the polygon is
            // unlabeled and clicking it does nothing.
            Shape = new RoiShapeViewModel(frame, null, new SimpleCommand<ShapeViewModel>(_ => { }, _ => false));
        }

        #endregion

        #region Public methods

        /// <summary>
        /// A new one-element array each call, always containing the same shape.
        /// </summary>
        public RoiShapeViewModel[] GetShapes() => new[] { Shape };

        public override void Select(bool v = true)
        {
            base.Select(v);
            Shape.Select(v);
        }

        public override void Enable(bool v = true)
        {
            Shape.Enable(v);
        }

        #endregion
    }
}
