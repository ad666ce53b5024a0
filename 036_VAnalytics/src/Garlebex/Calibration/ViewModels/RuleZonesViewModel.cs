/*
 * Rule group whose title is "RuleZones"; all list and selection behaviour comes from
 * RuleItemViewModel.
 */
#nullable enable

using System;
using UtilsWpf;

namespace Garlebex.Calibration.ViewModels
{
    public class RuleZonesViewModel : RuleItemViewModel
    {
        public RuleZonesViewModel(RuleViewModel[] items, IObservableCommand<Type> addItemCommand) : base(items, addItemCommand)
        {
        }

        #region Properties

        public override string Title => "RuleZones";

        #endregion
    }
}
