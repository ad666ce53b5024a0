/*
 * Translates analytics settings between the application's AnalyticsModel and the ONVIF-style
 * ModelOnvif, in both directions. SetModel writes the ROI, horizontal marker, trip wires, speed
 * wires and rule regions into an existing ModelOnvif and recomputes its calibration, while
 * GetModel builds an AnalyticsModel back from a ModelOnvif. ModelOnvif has no speed-wire type, so
 * each speed wire is flattened into two plain trip wires there. Its full description is kept in
 * the VaExtensions object held in _extensions, which GetModel reads to rebuild speed wires and to
 * drop their trip wires from the plain list. Private converters map single trip wires and rule
 * regions, scaling rule times by 1000 on the way out and back.
 */
using System;
using System.Linq;
using Ixnotro.Common.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using VAnalytics.CYVIVIA.Model;
using PointF = VeldaNia.Common.PointF;
using Vector = VeldaNia.Common.Vector<VeldaNia.Common.PointF>;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
    public class AnalytisModelExtensions
    {
        /// <summary>
        /// Holds the speed-wire descriptions that ModelOnvif cannot hold; it is loaded in the
        /// constructor and replaced on every SetModel call.
        /// </summary>
        private VaExtensions _extensions;

        public AnalytisModelExtensions(string configDir)
        {
            LoggerEx.Log($"load extensions from {configDir}");
            // A failed load is only logged, which leaves _extensions unset.
            try
            {
                _extensions = VaExtensions.Load(configDir);
                LoggerEx.Log($"extensoins loaded {_extensions == null}");
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        /// <summary>
        /// Every exception is caught and logged, and onvifModel is returned anyway, so the caller
        /// may get a partly updated model.
        /// </summary>
        public ModelOnvif SetModel(AnalyticsModel model, ModelOnvif onvifModel)
        {
            try
            {
                // Each collection is cleared before it is refilled, so that repeated calls replace
                // the old contents instead of adding to them.
                onvifModel.Roi.Points.Clear();
                model.Roi.ForEach(i => { onvifModel.Roi.Points.Add(new PointF {X = i.X, Y = i.Y}); }, e => LoggerEx.Log(e));

                onvifModel.HorizontalMarker.Line.P1.X = model.HorizontalMarker.P1.X;
                onvifModel.HorizontalMarker.Line.P1.Y = model.HorizontalMarker.P1.Y;
                onvifModel.HorizontalMarker.Line.P2.X = model.HorizontalMarker.P2.X;
                onvifModel.HorizontalMarker.Line.P2.Y = model.HorizontalMarker.P2.Y;

                // This must come after the marker endpoints above are copied, because the
                // calibration is computed from onvifModel's marker and not from the
                // AnalyticsModel.
                var calibrationParameters = VeldaNia.Calibration.Calibrator.CalibrateByHorizontalMarker(1, onvifModel.HorizontalMarker, 3);
                onvifModel.CalibrationParameters = calibrationParameters;

                onvifModel.tripwires.Clear();
                model.TripWires.ForEach(i => { onvifModel.tripwires.Add(ConvertTripWire(i)); }, e => LoggerEx.Log(e));
                // Each speed wire adds its first and then its second trip wire to the same list as
                // the plain trip wires. The speed wire itself survives only through the
                // _extensions assignment below.
                model.SpeedWires.ForEach(i =>
                {
                    onvifModel.tripwires.Add(ConvertTripWire(i.Descriptor.FirstTripWire));
                    onvifModel.tripwires.Add(ConvertTripWire(i.Descriptor.SecondTripWire));
                }, e => LoggerEx.Log(e));
                _extensions = VaExtensions.SetSpeedwires(model);

                onvifModel.ruleRegions.Clear();
                model.RuleRegions.ForEach(i => { onvifModel.ruleRegions.Add(ConvertRule(i)); }, e => LoggerEx.Log(e));
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }

            return onvifModel;
        }

        public AnalyticsModel GetModel(ModelOnvif onvifModel, bool enabled, LineModel hor, PresetTypes ptype, MarkerTypes mtype)
        {
            // Speed wires come from _extensions rather than from onvifModel. Their trip wires are
            // always rebuilt with double crossing turned off.
            var speedWires = _extensions.GetSpeedwires().Select(i =>
                {
                    var f = new TripWireModel(i.FirstId, i.FirstGuid, i.Name, false, i.FirstPoints, i.FirstDirection);
                    var s = new TripWireModel(i.SecondId, i.SecondGuid, i.Name, false, i.SecondPoints, i.SecondDirection);
                    var d = new SpeedWireModelDescriptor(f, s);
                    return new SpeedWireModel(i.Id, i.Guid, i.Name, i.Distance, i.Limit, d);
                }, e => LoggerEx.Log(e))
                .ToArray();

            // Example: speed wire S with trip wires A and B, and plain trip wire C, are stored as
            // [C, A, B]. A and B are filtered out here, so tripWires is [C] and S is returned
            // once, as a speed wire.
            var speedWireGuids = speedWires.Select(i => new[] {i.Descriptor.FirstTripWire.Guid, i.Descriptor.SecondTripWire.Guid}).SelectMany(i => i).ToArray();
            var tripWires = onvifModel.tripwires?.Where(i => speedWireGuids.All(g => g != i.guid)).Select(ConvertTripWire).ToArray();

            // Only the ratio, trip wires, rule regions and ROI come from onvifModel. The enabled
            // flag, preset type, marker type and horizontal marker line come from the parameters.
            return new AnalyticsModel(enabled,
                onvifModel.Ratio,
                ptype,
                mtype,
                tripWires,
                speedWires,
                onvifModel.ruleRegions?.Select(ConvertRule).ToArray(),
                hor,
                onvifModel.Roi.Points.Select(i => new PointModel(i.X, i.Y)).ToArray());
        }

        private void Update(AnalyticsModel model)
        {
            VaExtensions.SetSpeedwires(model);
        }

        private RuleRegionOnvif ConvertRule(RegionModel r)
        {
            var region = new RuleRegionOnvif();
            region.id = r.Id;
            region.guid = r.Guid;
            region.name = r.Name;
            r.Points.ForEach(i => { region.points.Add(new PointF(i.X, i.Y)); }, e => LoggerEx.Log(e));


            var rules = new Rules();
            // Each flag becomes 1 or 0, and each time is multiplied by 1000. For example, a
            // loitering Time of 5 is stored as 5000.
            rules.abandonedRule.enable = r.Rules.AbandonedRule.Enable ? 1 : 0;
            // The cash desk rule is set to 1 for every region whatever the model says, so reading
            // the region back always gives CashDeskRule.Enable true.
            rules.cashDeskRule.enable = 1;
            rules.loiteringRule.enable = r.Rules.LoiteringRule.Enable ? 1 : 0;
            rules.loiteringRule.radius = r.Rules.LoiteringRule.Radius;
            rules.loiteringRule.time = r.Rules.LoiteringRule.Time * 1000;
            rules.queueRule.enable = r.Rules.QueueRule.Enable ? 1 : 0;
            rules.queueRule.crowdEnable = r.Rules.QueueRule.CrowdEnable ? 1 : 0;
            rules.queueRule.crowdSizeMin = r.Rules.QueueRule.CrowdSizeMin;
            rules.queueRule.timeTriggerCrowd = r.Rules.QueueRule.TimeTriggerCrowd * 1000;
            rules.runningRule.enable = r.Rules.RunningRule.Enable ? 1 : 0;
            rules.runningRule.speed = r.Rules.RunningRule.Speed;
            rules.runningRule.time = r.Rules.RunningRule.Time * 1000;

            region.rules = rules;


            return region;
        }

        private RegionModel ConvertRule(RuleRegionOnvif r)
        {
            var rules = new RulesModel();
            rules.AbandonedRule.Enable = r.rules.abandonedRule.enable == 1;
            rules.CashDeskRule.Enable = r.rules.cashDeskRule.enable == 1;
            rules.LoiteringRule.Enable = r.rules.loiteringRule.enable == 1;
            rules.LoiteringRule.Radius = r.rules.loiteringRule.radius;
            // Each time is divided by 1000 to undo the scaling done when the region was written.
            // Only a stored value of exactly 1 counts as enabled.
            rules.LoiteringRule.Time = r.rules.loiteringRule.time / 1000;
            rules.QueueRule.Enable = r.rules.queueRule.enable == 1;
            rules.QueueRule.CrowdEnable = r.rules.queueRule.crowdEnable == 1;
            rules.QueueRule.CrowdSizeMin = r.rules.queueRule.crowdSizeMin;
            rules.QueueRule.TimeTriggerCrowd = r.rules.queueRule.timeTriggerCrowd / 1000;
            rules.RunningRule.Enable = r.rules.runningRule.enable == 1;
            rules.RunningRule.Speed = r.rules.runningRule.speed;
            rules.RunningRule.Time = r.rules.runningRule.time / 1000;

            return new RegionModel(r.id,
                r.guid,
                r.name,
                r.points?.Select(p => { return new PointModel(p.X, p.Y); }).ToArray(),
                rules);
        }

        private TripWireModel ConvertTripWire(TripwireOnvif it)
        {
            return new TripWireModel(it.id,
                it.guid,
                it.name,
                it.doubleCrossingEnable > 0,
                it.points?.Select(p => { return new PointModel(p.X, p.Y); }).ToArray(),
                (ETripwireDirectionModel)it.direction);
        }
        
        private TripwireOnvif ConvertTripWire(TripWireModel it)
        {
            var points = it.Points.Select(i => new VeldaNia.Common.PointF {X = i.X, Y = i.Y}).ToArray();
            var two = new TripwireOnvif
            {
                id = it.Id,
                guid = it.Guid,
                name = it.Name,
                doubleCrossingEnable = it.Taigating ? 1 : 0,
                direction = (TripwireDirectionType)it.Direction,
                crossingNotification = true,
            };
            points.ForEach(i => two.points.Add(i), e => LoggerEx.Log(e));
            return two;
        }
    }
}
