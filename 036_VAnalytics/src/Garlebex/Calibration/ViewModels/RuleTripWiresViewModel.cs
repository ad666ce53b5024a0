#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    /// <summary>
    /// Group holding tripwire rules.
    /// </summary>
    public class RuleTripWiresViewModel : RuleItemViewModel
    {
        #region Properties

        public override string Title => "Tripwires";

        #endregion
    }
}
