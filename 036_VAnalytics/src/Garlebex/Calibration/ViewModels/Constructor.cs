/*
 * Turns a stored tripwire model into the line view model that the calibration screen draws,
 * converting its two ONVIF-space endpoints into screen-space points with OnvifUtils.
 */
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;
using ShapesControl.ViewModels;
using UtilsWpf;

namespace Garlebex.Calibration.ViewModels
{
    internal static class Constructor
    {
        #region Public methods

        public static LineViewModel CreateLineViewModel(TripWireModel line, IObservableCommand<RuleViewModel> select, IObservableCommand<RuleViewModel> delete)
        {
            var points = line.Points;

            // Only the first two entries of Points are read, so a tripwire model needs at least
            // two points, and any further points are ignored.
            var start = OnvifUtils.FromOnvif(points[0]);
            var stop = OnvifUtils.FromOnvif(points[1]);

            // The stored numeric direction is cast straight to Directions, so its value must match
            // one of that enum's members.
            return new LineViewModel(start, stop, (Directions)line.Direction, line.Name, line.Id, line.Guid, select, delete);
        }

        #endregion
    }
}
