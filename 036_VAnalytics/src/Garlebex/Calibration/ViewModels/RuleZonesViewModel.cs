#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    /// <summary>
    /// Group holding zone rules.
    /// </summary>
    public class RuleZonesViewModel : RuleItemViewModel
    {
        #region Properties

        public override string Title => "RuleZones";

        #endregion
    }
}
