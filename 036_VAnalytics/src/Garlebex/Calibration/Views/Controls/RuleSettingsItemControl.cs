/*
 * Declares a Grid subclass that adds no members or behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlebex.Calibration.Views.Controls
{
    public class RuleSettingsItemControl : Grid
    {
    }
}
