/*
 * Wraps a single tripwire line as a rule that is drawn by a TripwireShapeViewModel. The shape is
 * highlighted only while the rule is selected and its parent rules page is selected as well.
 * Clicking the shape sends this rule through the shared Select command, and name and enable
 * changes are passed on to the shape.
 */
using System;
using System.Windows;
using ShapesControl.ViewModels;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public class LineViewModel : RuleViewModel
    {
        #region Properties

        /// <summary>
        /// A line rule stands for one detection line, so its id list holds just its own Id.
        /// </summary>
        public override int[] Ids => new[] { Id };
        public TripwireShapeViewModel Shape { get; protected set; }

        #endregion

        public LineViewModel(Point start, Point stop, Directions direction, string name, int id, Guid guid, IObservableCommand<RuleViewModel> Select, IObservableCommand<RuleViewModel> Delete)
            : base(name, id, guid, Select, Delete)
        {
            // The shape's click command always executes and forwards this rule to the Select
            // command given to the constructor, so selection is handled by the owner of that
            // command instead of by the shape.
            var cmd = new SimpleCommand<ShapeViewModel>(_ => { Select.Execute(this); }, _ => true);
            Shape = new TripwireShapeViewModel(start, stop, direction, name, cmd);
        }

        #region IRuleViewModel

        public override void Select(bool select = true)
        {
            SetValue(RuleViewModel.SelectedProperty, select);
            // Highlighting needs both flags. For example, selecting a rule while the Rules page is
            // inactive stores Selected = true but keeps the shape unhighlighted until
            // ParentSelect(true) arrives.
            Shape.Select(select && ParentSelected);
        }

        public override void ParentSelect(bool select = true)
        {
            ParentSelected = select;
            // Recomputed from the stored Selected, so a rule selected earlier lights up again once
            // its page is re-selected.
            Shape.Select(Selected && ParentSelected);
        }

        public override void Enable(bool enable = true)
        {
            Shape.Enable(enable);
        }

        public override void SetShapeName(string shapeName)
        {
            Shape.SetName(shapeName);
        }

        #endregion
    }
}
