using System.Collections.ObjectModel;
using System.Linq;
using VAnalytics.VaCommon.Tools;

namespace VAnalytics.CYVIVIA.Adapters
{
    /// <summary>
    /// Edits a whole scene model in screen pixels: region of interest, horizontal marker, trip
    /// wires and rule regions. Apply writes every part back into Data.
    /// </summary>
    public class Model : Adapter<CYVIVIA.Model.Model>
    {
        public CoordinateConverter CoordinateConverter { get; }

        public Polygon Roi { get; } = new Polygon();
        public HorizontalMarker HorizontalMarker { get; } = new HorizontalMarker();
        public ObservableCollection<Tripwire> Tripwires { get; } = new ObservableCollection<Tripwire>();
        public ObservableCollection<RuleRegion> RuleRegions { get; } = new ObservableCollection<RuleRegion>();

        public Model(CoordinateConverter coordinateConverter)
        {
            CoordinateConverter = coordinateConverter;
        }

        public override void Apply()
        {
            Roi.Apply();
            HorizontalMarker.Apply();
            foreach (var t in Tripwires) t.Apply();
            foreach (var r in RuleRegions) r.Apply();
            _data.tripwires = Tripwires.Select(t => t.Data).ToList();
            _data.ruleRegions = RuleRegions.Select(r => r.Data).ToList();
            base.Apply();
        }

        public override void Back()
        {
            Roi.Data = _data.Roi;
            HorizontalMarker.Data = _data.HorizontalMarker;
            Tripwires.Clear();
            foreach (var t in _data.tripwires) Tripwires.Add(new Tripwire { Data = t });
            RuleRegions.Clear();
            foreach (var r in _data.ruleRegions) RuleRegions.Add(new RuleRegion { Data = r });
            base.Back();
        }
    }
}
