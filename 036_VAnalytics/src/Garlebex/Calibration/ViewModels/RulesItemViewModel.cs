/*
 * Represents the Rules entry in the settings list as a container for the tripwire, zone and
 * speed-wire groups. Selecting the entry passes its state to every group as the parent selection,
 * and enabling reaches every group. Rule-level selection and deletion are sent to the right group
 * by the rule's runtime type.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public class RulesItemViewModel : SettingsItemViewModel
    {
        #region Properties

        public List<RuleItemViewModel> Items { get; }
        public override string Title => "Rules";
        #endregion

        #region Constructor

        public RulesItemViewModel(int number, RuleItemViewModel[] models, IObservableCommand<SettingsItemViewModel> selectCommand)
            : base(number, selectCommand)
        {
            Items = new List<RuleItemViewModel>(models);
        }

        #endregion

        #region Public methods

        public override void Select(bool v = true)
        {
            base.Select(v);
            // Sets the parent flag on every rule in every group, so shapes are highlighted only
            // while this page is selected.
            Items.ForEach(i => i.ParentSelected(v));
        }

        public override void Enable(bool v = true)
        {
            Items.ForEach(i => i.Enable(v));
        }

        public void SelectRule(RuleViewModel i)
        {
            // Each group gets the rule cast to its own type, or null if the type does not match.
            // For example, selecting a zone passes null to the tripwire and speed groups, which
            // clears their selection, so only one rule across all groups stays selected. A group
            // that is missing is skipped.
            Items.OfType<RuleTripWiresViewModel>().FirstOrDefault()?.Select(i as TripWireViewModel);
            Items.OfType<RuleZonesViewModel>().FirstOrDefault()?.Select(i as ZoneViewModel);
            Items.OfType<RuleSpeedsViewModel>().FirstOrDefault()?.Select(i as SpeedWireVeiewModel);
        }

        /// <summary>
        /// The group for the rule's type must be present in Items; otherwise FirstOrDefault yields
        /// null. A rule of any other type is ignored.
        /// </summary>
        public void DeleteRule(RuleViewModel i)
        {
            // Checked in this order; since TripWireViewModel derives from LineViewModel, a plain
            // LineViewModel matches none of the branches.
            if (i is TripWireViewModel)
            {
                Items.OfType<RuleTripWiresViewModel>().FirstOrDefault().Delete(i);
            }
            else if (i is ZoneViewModel)
            {
                Items.OfType<RuleZonesViewModel>().FirstOrDefault().Delete(i);
            }
            else if (i is SpeedWireVeiewModel)
            {
                Items.OfType<RuleSpeedsViewModel>().FirstOrDefault().Delete(i);
            }
        }

        #endregion
    }
}
