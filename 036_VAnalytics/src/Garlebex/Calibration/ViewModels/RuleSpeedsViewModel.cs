/*
 * Rule group whose title is "TSpeedWires"; all list and selection behaviour comes from
 * RuleItemViewModel.
 */
#nullable enable

using System;
using UtilsWpf;

namespace Garlebex.Calibration.ViewModels
{
    public class RuleSpeedsViewModel : RuleItemViewModel
    {
        public RuleSpeedsViewModel(RuleViewModel[] items, IObservableCommand<Type> addItemCommand) : base(items, addItemCommand)
        {
        }

        #region Properties

        public override string Title => "TSpeedWires";

        #endregion
    }
}
