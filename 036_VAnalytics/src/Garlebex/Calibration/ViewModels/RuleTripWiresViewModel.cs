/*
 * Rule group whose title is "Tripwires"; all list and selection behaviour comes from
 * RuleItemViewModel.
 */
#nullable enable

using System;
using UtilsWpf;

namespace Garlebex.Calibration.ViewModels
{
    public class RuleTripWiresViewModel : RuleItemViewModel
    {
        public RuleTripWiresViewModel(RuleViewModel[] items, IObservableCommand<Type> addItemCommand) : base(items, addItemCommand)
        {
        }

        #region Properties

        public override string Title => "Tripwires";

        #endregion
    }
}
