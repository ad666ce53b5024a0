/*
 * Drives a WPF calibration screen for video analytics. Start builds setting items from an
 * AnalyticsModel: an optional marker, a region of interest, and a rules group holding zones,
 * tripwires and speed lines. It passes their shapes to a ShapeHostViewModel and merges snapshot,
 * selection and button commands into one stream of Result values. Init fills SettingItems and sets
 * the first selection. SubscribeChanges keeps the shape host told which points are enabled. The
 * add, select and delete commands edit the rule lists. On apply, GetChanges reads the edited items
 * back into a new AnalyticsModel in ONVIF coordinates and takes the aspect ratio from the current
 * snapshot.
 */
namespace Garlebex.Calibration.ViewModels
{
    using Ixnotro.Common;
    using Ixnotro.Common.Models;
    using Ixnotro.Common.Ui.Converters;
    using Ixnotro.Common.Utils;
    using Garlebex.Calibration.Results;
    using Loggers;
    using ShapesControl.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Reactive.Threading.Tasks;
    using System.Threading;
    using System.Windows;
    using UtilsCommon;
    using UtilsDisposables;
    using UtilsWpf;
    using Result = Garlebex.Calibration.Results.CalibrationViewModel.Result;

    public class CalibrationViewModel : DependencyObject
    {
        #region Properties

        /// <summary>
        /// Latest snapshot bytes; set from the snapshot stream in Start and read again by
        /// GetChanges to work out the aspect ratio.
        /// </summary>
        public static readonly DependencyProperty SnapshotProperty = PropDpEx.Register("Snapshot");

        public static readonly DependencyProperty SelectedCalibrationProperty = PropDpEx.Register("SelectedCalibration");

        /// <summary>
        /// Rebuilt by Init in the order marker (FullMode only), ROI, rules; every other method
        /// finds an item by its type with FirstOrDefault.
        /// </summary>
        public ObservableCollection<SettingsItemViewModel> SettingItems { get; } = new ObservableCollection<SettingsItemViewModel>();

        public static readonly DependencyProperty ShapeHostViewModelProperty = PropDpEx.Register("ShapeHostViewModel");

        #endregion

        #region Fields

        /// <summary>
        /// Shared by all rule view models and raised after a rule is added; SubscribeCommands
        /// forwards each value to the rules item's SelectRule.
        /// </summary>
        private IObservableCommand<RuleViewModel> _selectCommand = new SubjectCommand<RuleViewModel>();

        private IObservableCommand<RuleViewModel> _deleteCommand = new SubjectCommand<RuleViewModel>();

        /// <summary>
        /// Carries the Type of the rule group whose add action fired; SubscribeCommands compares it
        /// with the three group types to choose what to create.
        /// </summary>
        private IObservableCommand<Type> _addCommand = new SubjectCommand<Type>();

        /// <summary>
        /// Holds the subscription that pushes enabled points to the shape host; SubscribeChanges
        /// assigns it, and Start adds it to the composite so it is disposed with the result stream.
        /// </summary>
        private SerialTrack _pointsDisposable = new SerialTrack();

        #endregion

        #region Ctor

        public CalibrationViewModel()
        {
            ApplyCommand = new SubjectCommand<object>();
            CancelCommand = new SubjectCommand<object>();
            RefreshSnapshotCommand = new SubjectCommand<object>(null);
            SelectedCalibrationCommand = new SubjectCommand<SettingsItemViewModel>();
        }

        #endregion

        /// <summary>
        /// Emits a skip result for each internal update and a terminal-kind result for apply (the
        /// edited model), cancel and snapshot-refresh requests; ObserveUseMetric is stored before
        /// Init because Init hands it to every speed wire.
        /// </summary>
        public IObservable<Result> Start(ECalibrationPage page, IObservable<byte[]> observeSnapshot,
            AnalyticsModel model, IObservable<bool> obsUseMetrics)
        {
            // Collects the points subscription and the command subscriptions; Finally disposes
            // them when the merged stream ends or is unsubscribed.
            var d = new CompositeTrack();
            d.Add(_pointsDisposable);
            ObserveUseMetric = obsUseMetrics;
            // Init runs immediately and fills SettingItems. StartWith supplies that first set so
            // shapes are drawn before any edit, and each later add or remove in a rule group
            // re-snapshots the items and rebuilds the shapes.
            var obShapes = Init(page, model)
                .Select(_ => SettingItems.ToArray(), e => e.Log())
                .StartWith(new[] { SettingItems.ToArray() })
                .Select(UpdateShapes, e => e.Log());
            // Assigned after Init has subscribed; the points callback reads this property only
            // when it fires, after the throttle and the marshalling to the UI context.
            ShapeHostViewModel = new ShapeHostViewModel();
            var obShaplesChanged = ShapeHostViewModel.Run(obShapes)
                .Select(_ => Result.SkipReturn(), e => e.Log());
            // Bytes are marshalled to the synchronization context captured here before setting the
            // dependency property; unlike the other streams, its error handler does nothing.
            var obDisplayImage = observeSnapshot.ObserveOn(SynchronizationContext.Current)
                .Select(b =>
                    {
                        Snapshot = b;
                        return Result.SkipReturn();
                    },
                    e => { });
            // Choosing a settings item makes it the only enabled and selected one.
            var obCalChanged = SelectedCalibrationCommand.Select(i =>
                {
                    SelectCalibration(i);
                    return Result.SkipReturn();
                },
                e => e.Log());
            // The command handlers look up the rules item each time they run, so they act on the
            // items Init has just built.
            d.Add(SubscribeCommands());

            return Result.Merge(obDisplayImage, obCalChanged, obShaplesChanged,
                ApplyCommand.Select(_ => Result.ReturnWithDone(GetChanges(model))),
                CancelCommand.Select(_ => Result.ReturnWithCancel(Unit.Default)),
                RefreshSnapshotCommand.Select(_ => Result.ReturnWithRequestSnapshot(Unit.Default))
            ).Finally(d.Dispose);
        }

        /// <summary>
        /// Enabled state, preset type and marker type come from the initial model, and the marker
        /// line comes from it too when no marker item exists. Everything else is read from the view
        /// models. This expects the ROI item that Init always adds.
        /// </summary>
        private AnalyticsModel GetChanges(AnalyticsModel initial)
        {
            var roi = SettingItems.OfType<RoiItemViewModel>().FirstOrDefault();
            var rul = SettingItems.OfType<RulesItemViewModel>().FirstOrDefault();
            // A missing rules item gives empty arrays, so the model gets no rules of that kind.
            var rz = rul?.Items.OfType<RuleZonesViewModel>().ToArray() ?? new RuleZonesViewModel[0];
            var rtw = rul?.Items.OfType<RuleTripWiresViewModel>().ToArray() ?? new RuleTripWiresViewModel[0];
            var rsw = rul?.Items.OfType<RuleSpeedsViewModel>().ToArray() ?? new RuleSpeedsViewModel[0];
            // Points are converted from view coordinates to ONVIF coordinates, as are all points
            // saved below.
            var roiPoints = ((PolygonShapeViewModel) roi.Shape).Points
                .Select(i => new Point(i.X, i.Y)).Select(OnvifUtils.ToOnvif).ToArray();
            var mar = SettingItems.OfType<MarkerItemViewModel>().FirstOrDefault();
            LineModel markerLine;

            if (mar != null)
            {
                var p0 = new Point(mar.Shape.StartPoint.X, mar.Shape.StartPoint.Y);
                var p1 = new Point(mar.Shape.StopPoint.X, mar.Shape.StopPoint.Y);
                markerLine = new LineModel(OnvifUtils.ToOnvif(p0), OnvifUtils.ToOnvif(p1));
            }
            else
            {
                markerLine = initial.HorizontalMarker;
            }

            var viewSpeedwire = rsw.SelectMany(i => i.Items).OfType<SpeedWireVeiewModel>();
            // Each tripwire keeps its id, guid, name and tailgating flag; each line's direction is
            // cast into the model's enum.
            var tripwires = rtw.SelectMany(i => i.Items).OfType<TripWireViewModel>().ToArray().Select(i =>
                    CreateTripwireModel(i.Id, i.Guid, i.Name, i.Tailgating, i.Shape.Direction, i.Shape.Points),
                e => e.Log()).ToArray();
            // Each speed wire becomes two tripwire models named after the speed wire's Guid hash.
            // For a hash of -12345 the names are "tripwire_-12345_1" and "tripwire_-12345_2", and
            // tailgating is always false.
            var speedWires = viewSpeedwire.Select(i =>
                {
                    var twf = CreateTripwireModel(i.FirstLine.Id, i.FirstLine.Guid, $"tripwire_{i.Guid.GetHashCode()}_1", false, i.Shape.Line0.Direction, i.Shape.Line0.Points.ToList());
                    var tws = CreateTripwireModel(i.SecondLine.Id, i.SecondLine.Guid, $"tripwire_{i.Guid.GetHashCode()}_2", false, i.Shape.Line1.Direction, i.Shape.Line1.Points.ToList());
                    var descriptor = new SpeedWireModelDescriptor(twf, tws);
                    return new SpeedWireModel(i.Id, i.Guid, i.Name, i.Shape.Distance, i.Limit, descriptor);
                }
                , e => e.Log())
                .ToArray();
            // Zones build their own model through ZoneViewModel.GetChanges.
            var zones = rz.SelectMany(i => i.Items).OfType<ZoneViewModel>().Select(i => i.GetChanges(), e => e.Log())
                .ToArray();
            // Ratio is width over height: a 1920×1080 snapshot gives about 1.778, and an empty
            // size falls back to 1.
            var size = BytesToImageConverter.GetSize(Snapshot);
            var ra = size == Size.Empty ? 1 : size.Width / size.Height;
            return new AnalyticsModel(initial.Enabled, ra, initial.PresetType, initial.MarkerType, tripwires, speedWires, zones, markerLine, roiPoints);
        }

        /// <summary>
        /// The direction is cast by numeric value from one enum to the other, so both enums must
        /// keep the same underlying values.
        /// </summary>
        private TripWireModel CreateTripwireModel(int  id, Guid guid, string name, bool tailgating, Directions direction, ICollection<PointViewModel> shapePoints)
        {
            var points = shapePoints.Select(it => new Point(it.X, it.Y))
                .Select(OnvifUtils.ToOnvif).ToArray();
            return new TripWireModel(id, guid, name, tailgating, points, (ETripwireDirectionModel)direction);
        }

        /// <summary>
        /// The add handler checks for three exact types; any other type adds nothing. Every
        /// subscription goes into one composite that the caller owns.
        /// </summary>
        private IDisposable SubscribeCommands()
        {
            var d = new CompositeTrack();
            _selectCommand.Subscribe(i =>
                SettingItems.OfType<RulesItemViewModel>().FirstOrDefault()?.SelectRule(i), e => e.Log(), d);
            _addCommand.Subscribe(i =>
            {
                var rule = SettingItems.OfType<RulesItemViewModel>().FirstOrDefault();
                if (i == typeof(RuleZonesViewModel))
                    AddZone(rule);
                if (i == typeof(RuleTripWiresViewModel))
                    AddTripwire(rule);
                if (i == typeof(RuleSpeedsViewModel))
                    AddSpeedwire(rule);
            }, e => e.Log(), d);
            _deleteCommand.Subscribe(i => SettingItems.OfType<RulesItemViewModel>().FirstOrDefault()?.DeleteRule(i),
                e => e.Log(), d);
            return d;
        }

        /// <summary>
        /// Shapes of each rule kind are flattened across all groups of that kind. ROI and marker
        /// are null when their item is absent.
        /// </summary>
        private ShapesDescription UpdateShapes(SettingsItemViewModel[] items)
        {
            // Get shapes from view models
            var roi = items.OfType<RoiItemViewModel>().FirstOrDefault()?.GetShapes();
            var marker = items.OfType<MarkerItemViewModel>().FirstOrDefault()?.GetShapes();
            var rul = items.OfType<RulesItemViewModel>().FirstOrDefault();
            var twr = rul.Items.OfType<RuleTripWiresViewModel>().Select(it => it.Items.OfType<TripWireViewModel>().Select(tw => tw.Shape).ToArray())
                .SelectMany(m => m).ToArray();
            var zrr = rul.Items.OfType<RuleZonesViewModel>().Select(it => it.Items.OfType<ZoneViewModel>().Select(tw => tw.Shape).ToArray())
                .SelectMany(m => m).ToArray();
            var swr = rul.Items.OfType<RuleSpeedsViewModel>().Select(it => it.Items.OfType<SpeedWireVeiewModel>().Select(tw => tw.Shape).ToArray())
                .SelectMany(m => m).ToArray();
            var tripwires = twr;
            var zones = zrr;
            var speedx = swr.ToArray();

            return new ShapesDescription(roi, marker, tripwires, zones, speedx);
        }

        /// <summary>
        /// The counter numbers items from 1: with FullMode the marker is 1, the ROI 2 and the rules
        /// 3; otherwise the ROI is 1 and the rules 2. It returns the merged collection changes of
        /// the three rule groups.
        /// </summary>
        private IObservable<Unit> Init(ECalibrationPage page, AnalyticsModel model)
        {
            SettingItems.Clear();
            var it = 0;
            MarkerItemViewModel markerItem = null;

            if (model.PresetType == PresetTypes.FullMode)
            {
                it++;
                var p0 = OnvifUtils.FromOnvif(model.HorizontalMarker.P1);
                var p1 = OnvifUtils.FromOnvif(model.HorizontalMarker.P2);
                // Title comes from application resources and is null if the key is missing.
                var markerTitle = model.MarkerType == MarkerTypes.Avg
                    ? Application.Current.TryFindResource("AvgObjSize")?.ToString()
                    : Application.Current.TryFindResource("MinObjSize")?.ToString();
                markerItem = new MarkerItemViewModel(it, p0, p1, markerTitle, SelectedCalibrationCommand);
                SettingItems.Add(markerItem);
            }

            it++;
            var poly =
                model.Roi.Select(OnvifUtils.FromOnvif).ToArray();
            
            var roiItem = new RoiItemViewModel(it, poly, SelectedCalibrationCommand);
            SettingItems.Add(roiItem);

            var twvm = model.TripWires
                .Select(CreateTripWireViewModel)
                .ToArray();
            // All three groups share _addCommand, so their add actions reach SubscribeCommands.
            var ruletw = new RuleTripWiresViewModel(twvm, _addCommand);
            var spdvm = model.SpeedWires.Select(i =>
                {
                    var i0 = i.Descriptor.FirstTripWire;
                    var i1 = i.Descriptor.SecondTripWire;
                    var ln0 = Constructor.CreateLineViewModel(i0, _selectCommand, _deleteCommand);
                    var ln1 = Constructor.CreateLineViewModel(i1, _selectCommand, _deleteCommand);
                    return new SpeedWireVeiewModel(ln0, ln1, i.Distance, i.Limit, i.Name, i.Id, i.Guid,
                        ObserveUseMetric, _selectCommand, _deleteCommand);
                }, e => e.Log())
                .ToArray();
            var ruleSpd = new RuleSpeedsViewModel(spdvm, _addCommand);
            var rzvm = model.RuleRegions
                .Select(i => new ZoneViewModel(i, _selectCommand, _deleteCommand)).ToArray();
            var ruleAz = new RuleZonesViewModel(rzvm, _addCommand);
            // Default rule selection falls back from the first zone to the first tripwire to the
            // first speed wire.
            var firstZone = rzvm.FirstOrDefault();
            ruleAz.Select(firstZone);
            if (firstZone == null)
            {
                var firstTripWire = twvm.FirstOrDefault();
                ruletw.Select(firstTripWire);
                if (firstTripWire == null)
                    ruleSpd.Select(spdvm.FirstOrDefault());
            }
            it++;
            var ritm = new RulesItemViewModel(it, new RuleItemViewModel[] { ruleAz, ruletw, ruleSpd },
                SelectedCalibrationCommand);
            SettingItems.Add(ritm);
            // On the ROI page the marker is preferred over the ROI. Rules selects the rules item,
            // and other page values leave every item unselected.
            switch (page)
            {
                case ECalibrationPage.ROI:
                    if (markerItem != null)
                        SelectCalibration(markerItem);
                    else
                        SelectCalibration(roiItem);

                    break;
                case ECalibrationPage.Rules:
                    SelectCalibration(ritm);
                    break;
            }

            // This must come after SettingItems holds the ROI and rules items, because
            // SubscribeChanges reads both.
            SubscribeChanges();
            return ruletw.Items.ObserveCollectionChanged()
                .Merge(ruleAz.Items.ObserveCollectionChanged())
                .Merge(ruleSpd.Items.ObserveCollectionChanged())
                .Select(_ => Unit.Default);
        }

        /// <summary>
        /// Only zones and speed wires, the groups watched by SubscribeChanges, are mapped; other
        /// rule types give null.
        /// </summary>
        private IPointsShape GetShape(RuleViewModel vm)
        {
            var s = (vm as ZoneViewModel)?.Shape ?? (vm as SpeedWireVeiewModel)?.Shape
                as IPointsShape;

            return s;
        }

        /// <summary>
        /// When a shape's point list is replaced, Switch moves to the new points, and CombineLatest
        /// waits until every point has a position. The result is joined with the shape's selected
        /// flag to make one EnabledPoints. The ROI is handled this way directly, and each zone and
        /// speed wire is handled the same way whenever its group's contents change.
        /// </summary>
        private void SubscribeChanges()
        {
            var roi =
                SettingItems.FirstOrDefault(i => i is RoiItemViewModel) as
                    RoiItemViewModel;
            var rul =
                SettingItems.FirstOrDefault(i => i is RulesItemViewModel) as
                    RulesItemViewModel;
            var obRoiPoints = roi.Shape.ObservePointsChanhed.Select(i =>
                    i.Select(it => it.ObservePoint, e => e.Log()).CombineLatest(),
                e => e.Log()).Switch();
            var obSelected = roi.ObserveSelected;
            var obRoiShape
                = obSelected.CombineLatest(obRoiPoints, (en, pts) => new EnabledPoints(en, pts.ToArray())).Select(i => new List<EnabledPoints>(new[] { i }));
            var obRuleObservableShape = rul.Items
                    .Where(i => i is RuleZonesViewModel || i is RuleSpeedsViewModel).Select(i => i.ObserveCollectionChanged)
                    .CombineLatest().Select(i =>
                    {
                        // When every watched group is empty, a single disabled entry with no
                        // points is returned instead of combining zero shape streams, so the final
                        // combination still gets a rules list.
                        if (i.All(it => it.Length == 0))
                            return Observable.Return(new List<EnabledPoints> { new EnabledPoints(false, new Point[] { }) });
                        return i.SelectMany(it => it).Select(it =>
                        {
                            var shape = GetShape(it);
                            var obShape = shape.ObservePointsChanhed.Select(points =>
                                    points.Select(p => p.ObservePoint, e => e.Log()).CombineLatest(),
                                e => e.Log()).Switch();
                            return shape.ObserveSelected.CombineLatest(obShape, (e, p) => new EnabledPoints(e, p.ToArray()));
                        }, e => e.Log()).CombineLatest();
                    }, e => e.Log())
                .Switch();

            // Cleared before the new subscription is assigned.
            _pointsDisposable.Disposable = null;
            // Rule entries come first and the ROI entry last. Changes arriving within 2 ms
            // collapse to the latest one, which is then delivered on the UI context captured now.
            _pointsDisposable.Disposable = obRuleObservableShape.CombineLatest(obRoiShape, (rulePoints, roiPoints) => rulePoints.Concat(roiPoints).ToArray())
                .Throttle(TimeSpan.FromMilliseconds(2)).ObserveOn(SynchronizationContext.Current)
                .Subscribe(i => { ShapeHostViewModel.SetEnabledPoints(i); }, e => e.Log());
        }

        /// <summary>
        /// The name is the resource title plus count+1, so two existing zones give "&lt;title&gt;
        /// 3". The id is one above the largest id used by any rule. The zone is enabled and
        /// selected in its group before it is added, then announced through the select command.
        /// </summary>
        private void AddZone(RulesItemViewModel rules)
        {
            var zones = rules.Items.OfType<RuleZonesViewModel>().FirstOrDefault();
            var title = Application.Current.TryFindResource("RuleRegion")?.ToString();
            var zonesSofar = zones.Items.OfType<ZoneViewModel>().ToArray();
            var n = zones.Items.Count() + 1;
            var id = GetId(rules.Items.Select(i => i.Items).SelectMany(i => i).ToArray());
            var defaultRules = RulesModel.GetDefault();
            var z = new ZoneViewModel(new RegionModel(id, Guid.NewGuid(), $"{title} {n}", GetZonePosition(zonesSofar), defaultRules), _selectCommand, _deleteCommand);
            z.Enable();
            z.ParentSelect();
            zones.Add(z);
            _selectCommand.Execute(z); 
        }

        /// <summary>
        /// Copies the selected zone shifted by 0.01 on each axis, clamped at 1: (0.995, 0.5)
        /// becomes (1, 0.51). With no selected polygon it uses the square from 0.3 to 0.6.
        /// </summary>
        private PointModel[] GetZonePosition(ZoneViewModel[] zones)
        {
            var shape = zones.FirstOrDefault(i => i.Selected)?.Shape as PolygonShapeViewModel;
            var points = shape?.Points.Select(p => new PointModel(p.X, p.Y)).ToArray();
            points = points?.Select(p => new PointModel(Math.Min(p.X + 0.01, 1), Math.Min(p.Y + 0.01, 1)))
                .ToArray();
            points = points ?? new[] { new PointModel(0.3, 0.3), new PointModel(0.6, 0.3), new PointModel(0.6, 0.6), new PointModel(0.3, 0.6) };
            return points;
        }

        /// <summary>
        /// Ids from every rule, including both lines of a speed wire, are pooled so the new id
        /// matches none of them.
        /// </summary>
        private int GetId(ICollection<RuleViewModel> items)
        {
            var ids = items.Select(i => i.Ids).SelectMany(i => i).ToArray();
            return GetNext(ids);
        }

        /// <summary>
        /// The second id is computed with the first one added, so it is always one higher: existing
        /// ids {2, 5} give (6, 7).
        /// </summary>
        private Tuple<int, int> GetIds(ICollection<RuleViewModel> items)
        {
            var ids = items.Select(i => i.Ids).SelectMany(i => i).ToArray();
            var id1 = GetNext(ids);
            var id2 = GetNext(ids.StartWith(id1).ToArray());
            return new Tuple<int,int>(id1, id2);
        }

        /// <summary>
        /// Seeded with 0, so an empty or all-negative set gives 1; {3, 9, 4} gives 10.
        /// </summary>
        private int GetNext(int[] ids)
        {
            return ids.Aggregate(0, (a, v) => Math.Max(v, a)) + 1;
        }

        /// <summary>
        /// New tripwires start with direction A_B and tailgating off, placed by GetLinePosition.
        /// </summary>
        private void AddTripwire(RulesItemViewModel rules)
        {
            var twires = rules.Items.OfType<RuleTripWiresViewModel>().FirstOrDefault();
            var title = Application.Current.TryFindResource("Tripwire");
            var twSofar = twires.Items.OfType<TripWireViewModel>().ToArray();
            var n = twires.Items.Count() + 1;
            var id = GetId(rules.Items.Select(i => i.Items).SelectMany(i => i).ToArray());
            var ps = GetLinePosition(twSofar);
            var tw = new TripWireViewModel(ps[0], ps[1], Directions.A_B, $"{title} {n}", id,
                Guid.NewGuid(), false, _selectCommand, _deleteCommand);
            tw.Enable();
            tw.ParentSelect();
            twires.Add(tw);
            _selectCommand.Execute(tw);
        }

        /// <summary>
        /// Shifts the selected tripwire by 0.03 on each axis, clamped at 1. The default is a
        /// vertical line at x=0.5 from y=0.3 to 0.6.
        /// </summary>
        private Point[] GetLinePosition(TripWireViewModel[] tripwires)
        {
            var shape = tripwires.FirstOrDefault(i => i.Selected)?.Shape as LineShapeViewModel;
            var points = shape?.Points.Select(p => new Point(p.X, p.Y)).ToArray();
            points = points?.Select(p => new Point(Math.Min(p.X + 0.03, 1), Math.Min(p.Y + 0.03, 1))).ToArray();
            points = points ?? new[] { new Point(0.5, 0.3), new Point(0.5, 0.6) };
            return points;
        }

        /// <summary>
        /// Uses a fallback title of "Speed line" and gives both lines that title and one of the two
        /// ids from GetIds. Going by Init's constructor call, 7 is the distance, 0 the limit and 0
        /// the speed wire's own id.
        /// </summary>
        private void AddSpeedwire(RulesItemViewModel rules)
        {
            var speedwires = rules.Items.OfType<RuleSpeedsViewModel>().FirstOrDefault();
            var title = Application.Current.TryFindResource("TSpeedWire")?.ToString() ?? "Speed line";
            var twiresSofar = speedwires.Items.OfType<SpeedWireVeiewModel>().ToArray();
            var n = speedwires.Items.Count() + 1;
            var ids = GetIds(rules.Items.Select(i => i.Items).SelectMany(i => i).ToArray());
            var ps = GetSpeedPosition(twiresSofar);
            var line0 = new LineViewModel(ps.Item1[0], ps.Item1[1], Directions.A_B, title,
                 ids.Item1, Guid.NewGuid(), _selectCommand, _deleteCommand);
            var line1 = new LineViewModel(ps.Item2[0], ps.Item2[1], Directions.A_B, title,
                ids.Item2, Guid.NewGuid(), _selectCommand, _deleteCommand);
            var sw = new SpeedWireVeiewModel(line0, line1, 7, 0, $"{title} {n}", 0,
                Guid.NewGuid(), ObserveUseMetric, _selectCommand, _deleteCommand);
            sw.Enable();
            sw.ParentSelect();
            speedwires.Add(sw);
            _selectCommand.Execute(sw);
        }
        
        /// <summary>
        /// A selected speed wire gives both of its lines shifted by 0.03 and clamped at 1.
        /// Otherwise two vertical lines are used, at x=0.3 and x=0.8, each running from y=0.7 to
        /// y=0.2.
        /// </summary>
        private Tuple<Point[], Point[]> GetSpeedPosition(SpeedWireVeiewModel[] speedwires)
        {
            var selected = speedwires.FirstOrDefault(i => i.Selected);
            if (selected != null)
            {
                var p0 = selected.FirstLine.Shape.Points.Select(p => new Point(Math.Min(p.X + 0.03, 1), Math.Min(p.Y + 0.03, 1)))
                    .ToArray();
                var p1 = selected.SecondLine.Shape.Points.Select(p => new Point(Math.Min(p.X + 0.03, 1), Math.Min(p.Y + 0.03, 1)))
                    .ToArray();
                return new Tuple<Point[], Point[]>(p0, p1);
            }
            else
            {
                var l0 = new[] { new Point(0.3, 0.7), new Point(0.3, 0.2) };
                var l1 = new[] { new Point(0.8, 0.7), new Point(0.8, 0.2) };
                return new Tuple<Point[], Point[]>(l0, l1);
            }
        }

        /// <summary>
        /// Every other item is disabled and deselected before the target is enabled. A null target
        /// therefore leaves nothing selected and sets SelectedCalibration to null.
        /// </summary>
        private void SelectCalibration(SettingsItemViewModel setItem)
        {
            SettingItems.Where(i => i != setItem).ForEach(i =>
            {
                i.Enable(false);
                i.Select(false);
            }, e => e.Log());
            setItem?.Enable();
            setItem?.Select();
            SelectedCalibration = setItem;
        }

        #region public
        
        public byte[] Snapshot
        {
            get => (byte[])GetValue(SnapshotProperty);
            set => SetValue(SnapshotProperty, value);
        }

        public SettingsItemViewModel SelectedCalibration
        {
            get => (SettingsItemViewModel)GetValue(SelectedCalibrationProperty);
            set => SetValue(SelectedCalibrationProperty, value);
        }

        public ShapeHostViewModel ShapeHostViewModel
        {
            get => (ShapeHostViewModel)GetValue(ShapeHostViewModelProperty);
            set => SetValue(ShapeHostViewModelProperty, value);
        }

        public IObservableCommand<SettingsItemViewModel> SelectedCalibrationCommand { get; }

        public IObservableCommand<object> ApplyCommand { get; }

        public IObservableCommand<object> CancelCommand { get; }

        public IObservableCommand<object> RefreshSnapshotCommand { get; }

        /// <summary>
        /// Set in Start before Init and passed to each speed wire view model.
        /// </summary>
        private IObservable<bool> ObserveUseMetric { get; set; }

        private void Match(Unit Cancel, AnalyticsModel done, Unit requestSnapshot)
        {
        }
        #endregion

        /// <summary>
        /// Reads only the first two model points, so a tripwire model needs at least two; the
        /// direction enum is cast by value.
        /// </summary>
        private TripWireViewModel CreateTripWireViewModel(TripWireModel i)
        {
            var d = i.Direction;
            return new TripWireViewModel(OnvifUtils.FromOnvif(i.Points[0]), OnvifUtils.FromOnvif(i.Points[1]),
                (Directions)d, i.Name, i.Id, i.Guid, i.Taigating, _selectCommand, _deleteCommand);
        }
    }
}
