#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    /// <summary>
    /// Group holding speed-wire rules.
    /// </summary>
    public class RuleSpeedsViewModel : RuleItemViewModel
    {
        #region Properties

        public override string Title => "TSpeedWires";

        #endregion
    }
}
