/*
 * Wraps a stored region model as an editable zone rule with crowd-detection and loitering settings
 * and a polygon drawn on screen. The constructor copies the model's settings into bindable
 * properties and converts its points from ONVIF space into screen space. GetChanges works the
 * other way, writing the edited values and the shape's current points back into the same model
 * instance and returning it. Selection follows the shared rule that the polygon is highlighted
 * only while both the zone and its page are selected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;
using ShapesControl.ViewModels;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public class ZoneViewModel : RuleViewModel
    {
        #region Private fields

        /// <summary>
        /// Kept so that GetChanges can update this exact instance; the caller receives the same
        /// object that was passed in.
        /// </summary>
        private readonly RegionModel _model;

        #endregion

        #region Properties

        public override int[] Ids => new[] { Id };

        public bool DetectCrowd { get => (bool)GetValue(DetectCrowdProperty); set => SetValue(DetectCrowdProperty, value); }
        public double CrowdTimeTrigger { get => (double)GetValue(CrowdTimeTriggerProperty); set => SetValue(CrowdTimeTriggerProperty, value); }
        public int CrowdMinSize { get => (int)GetValue(CrowdMinSizeProperty); set => SetValue(CrowdMinSizeProperty, value); }

        public bool Loitering { get => (bool)GetValue(LoiteringProperty); set => SetValue(LoiteringProperty, value); }
        public int LoiteringTimeTrigger { get => (int)GetValue(LoiteringTimeTriggerProperty); set => SetValue(LoiteringTimeTriggerProperty, value); }

        public ICommand SetCrowdCommand { get; }
        public ICommand SetLoiteringCommand { get; }

        public ZoneShapeViewModel Shape { get; protected set; }

        public static readonly DependencyProperty DetectCrowdProperty = UtilsWpf.PropDpEx.Register<bool>();
        public static readonly DependencyProperty CrowdTimeTriggerProperty = UtilsWpf.PropDpEx.Register<double>();
        public static readonly DependencyProperty CrowdMinSizeProperty = UtilsWpf.PropDpEx.Register<int>();
        public static readonly DependencyProperty LoiteringProperty = UtilsWpf.PropDpEx.Register<bool>();
        public static readonly DependencyProperty LoiteringTimeTriggerProperty = UtilsWpf.PropDpEx.Register<int>();

        #endregion

        #region Contructor

        public ZoneViewModel(RegionModel model, IObservableCommand<RuleViewModel> Select, IObservableCommand<RuleViewModel> Delete)
            : base(model.Name, model.Id, model.Guid, Select, Delete)
        {
            _model = model;

            // Crowd and loitering settings are copied into dependency properties, so edits change
            // only these properties until GetChanges runs.
            DetectCrowd = model.Rules.QueueRule.CrowdEnable;
            CrowdTimeTrigger = model.Rules.QueueRule.TimeTriggerCrowd;
            CrowdMinSize = model.Rules.QueueRule.CrowdSizeMin;

            Loitering = model.Rules.LoiteringRule.Enable;
            // The loitering time is truncated to a whole number: for example, 7.9 becomes 7.
            LoiteringTimeTrigger = (int)model.Rules.LoiteringRule.Time;

            // Each point is converted from ONVIF coordinates into screen space so that the shape
            // can draw it.
            var points = model.Points.Select(OnvifUtils.FromOnvif).ToArray();
            
            // Clicking the polygon sends this zone to the shared Select command.
            var cmd = new SimpleCommand<ShapeViewModel>(_ => { Select.Execute(this); }, _ => true);
            Shape = new ZoneShapeViewModel(points, model.Name, cmd);

            // Crowd and loitering commands only toggle the enable flags; the time and size values
            // are changed through their properties.
            SetCrowdCommand = new SimpleCommand<bool>(v =>
            {
                SetValue(DetectCrowdProperty, v);
            }, null);

            SetLoiteringCommand = new SimpleCommand<bool>(v =>
            {
                SetValue(LoiteringProperty, v);
            }, null);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Writes every edited value into the stored model and returns it, so the model passed in
        /// is changed in place.
        /// </summary>
        public RegionModel GetChanges()
        {
            // Both rule switches are set to true on every call, whatever the user chose; crowd and
            // loitering are then switched on or off by their own flags.
            _model.Rules.CashDeskRule.Enable = true;
            _model.Rules.QueueRule.Enable = true;

            _model.Rules.QueueRule.CrowdEnable = DetectCrowd;
            _model.Rules.QueueRule.TimeTriggerCrowd = CrowdTimeTrigger;
            _model.Rules.QueueRule.CrowdSizeMin = CrowdMinSize;

            _model.Rules.LoiteringRule.Enable = Loitering;
            // The whole-number loitering time is written back, so a fraction truncated in the
            // constructor stays lost.
            _model.Rules.LoiteringRule.Time = LoiteringTimeTrigger;

            _model.Name = Name;

            // Points are read from the shape, so any reshaping done on the canvas is saved. Each
            // one is converted back to ONVIF coordinates, reversing the conversion in the
            // constructor.
            _model.Points = Shape.Points.Select(i => { return OnvifUtils.ToOnvif(new Point() { X = i.X, Y = i.Y }); }).ToArray();

            return _model;
        }

        public override void Select(bool select = true)
        {
            SetValue(RuleViewModel.SelectedProperty, select);
            // Reads Selected right after setting it, so the result matches using the argument
            // directly.
            Shape.Select(Selected && ParentSelected);
        }

        public override void ParentSelect(bool select = true)
        {
            ParentSelected = select;
            // Reapplies the stored Selected, so a zone selected earlier lights up again once its
            // page becomes active.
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
