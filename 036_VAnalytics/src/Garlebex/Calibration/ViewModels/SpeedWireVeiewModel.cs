/*
 * Models a speed-measurement rule made of two lines a known distance apart, with a speed limit,
 * drawn as one combined shape built from the two lines' shapes. Distance is kept in metres and the
 * limit in metres per second. Commands accept metres, feet, km/h or m/s and convert on the way in,
 * so the stored values stay in one unit whatever the user entered. Selection and enabling follow
 * the same parent-and-own rule as the other rule types, but act on the combined shape.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ShapesControl.ViewModels;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public class SpeedWireVeiewModel : RuleViewModel
    {
        #region Properties

        /// <summary>
        /// Reports the ids of the two lines, not this rule's own Id.
        /// </summary>
        public override int[] Ids => new int[] { FirstLine.Id, SecondLine.Id };
        public SpeedwareShapeViewModel Shape { get; protected set; }
        public double Distance { get => (double)GetValue(DistanceProperty); set => SetValue(DistanceProperty, value); }
        public double Limit { get => (double)GetValue(LimitProperty); set => SetValue(LimitProperty, value); }
        /// <summary>
        /// Passed through unchanged from the constructor and also given to the shape; the same
        /// stream is exposed here for bindings.
        /// </summary>
        public IObservable<bool> ObserveUseMetric { get; }

        public static readonly DependencyProperty DistanceProperty = PropDpEx.Register<double>();
        public static readonly DependencyProperty LimitProperty = PropDpEx.Register<double>();

        public ICommand SetKmHLimitCommand { get; }
        public ICommand SetMSLimitCommand { get; }
        public ICommand SetDistanceCommand { get; }
        public ICommand SetDistanceFtCommand { get; }

        public LineViewModel FirstLine { get; }
        public LineViewModel SecondLine { get; }
        #endregion

        #region Constructor

        public SpeedWireVeiewModel(LineViewModel firstLine, LineViewModel secondLine, double distance, double limit, string name, int id, Guid guid, IObservable<bool> obsUseMetric, IObservableCommand<RuleViewModel> Select, IObservableCommand<RuleViewModel> Delete)
            : base(name, id, guid, Select, Delete)
        {
            FirstLine = firstLine;
            SecondLine = secondLine;

            // Clicking the combined shape selects this speed wire, not either of the individual
            // lines.
            var cmd = new SimpleCommand<ShapeViewModel>(_ => { Select.Execute(this); }, _ => true);
            // The combined shape reuses the shapes already built for the two lines, so both lines
            // must be constructed before this rule.
            Shape = new SpeedwareShapeViewModel(FirstLine.Shape, SecondLine.Shape, distance, name, obsUseMetric, cmd);

            Limit = limit;
            Distance = distance;

            // Metres are stored as given and pushed to the shape so that its drawn distance
            // matches.
            SetDistanceCommand = new SimpleCommand<double>(v =>
            {
                SetValue(SpeedWireVeiewModel.DistanceProperty, v);
                Shape.SetDistance(v);
            }, null);

            SetDistanceFtCommand = new SimpleCommand<double>(v =>
            {
                // Feet to metres: for example, 32.808 ft becomes 32.808 / 3.2808 = 10 m. Both the
                // stored value and the shape receive metres.
                var vm = v / 3.2808;
                SetValue(SpeedWireVeiewModel.DistanceProperty, vm);
                Shape.SetDistance(vm);
            }, null);

            SetKmHLimitCommand = new SimpleCommand<double>(v =>
            {
                // km/h to m/s: for example, 36 km/h becomes 36 × 1000 / 3600 = 10 m/s. The limit
                // is not shown on the shape, so only the property changes.
                var vm = v * 1000.0 / 3600.0;
                SetValue(SpeedWireVeiewModel.LimitProperty, vm);
            }, null);

            // Already in m/s, so the value is stored unchanged.
            SetMSLimitCommand = new SimpleCommand<double>(v =>
            {
                SetValue(SpeedWireVeiewModel.LimitProperty, v);
            }, null);

            ObserveUseMetric = obsUseMetric;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The shape is highlighted only when the rule is selected and its page is active as well.
        /// </summary>
        public override void Select(bool select = true)
        {
            SetValue(RuleViewModel.SelectedProperty, select);
            Shape.Select(select && ParentSelected);
        }

        public override void ParentSelect(bool select = true)
        {
            ParentSelected = select;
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
