/*
 * Holds one analytics configuration as a serializable data contract. It carries an enabled flag,
 * the preset and marker kinds, arrays of tripwires, speedwires and rule regions, a region of
 * interest given as points, a horizontal marker line and a ratio. The parameterless constructor
 * lets serializers create the object before they fill its members. The full constructor sets every
 * member in one call.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [Serializable]
    [DataContract]
    public class AnalyticsModel
    {
        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public PresetTypes PresetType { get; set; }

        [DataMember]
        public MarkerTypes MarkerType { get; set; }

        [DataMember]
        public TripWireModel[] TripWires { get; set; }

        [DataMember]
        public SpeedWireModel[] SpeedWires { get; set; }

        [DataMember]
        public RegionModel[] RuleRegions { get; set; }

        [DataMember]
        public PointModel[] Roi { get; set; }

        [DataMember]
        public LineModel HorizontalMarker { get; set; }

        [DataMember]
        public double Ratio { get; set; }

        public AnalyticsModel() { }

        /// <summary>
        /// Each array argument is stored as the same reference the caller passed in, so later
        /// changes to those arrays show through here; a null argument stays null.
        /// </summary>
        public AnalyticsModel(bool enabled,
            double ratio,
            PresetTypes presetType,
            MarkerTypes markerType,
            TripWireModel[] tripwires,
            SpeedWireModel[] speedwires,
            RegionModel[] ruleRegions,
            LineModel horMarker,
            PointModel[] roi)
        {
            Ratio = ratio;
            Enabled = enabled;
            PresetType = presetType;
            TripWires = tripwires;
            SpeedWires = speedwires;
            RuleRegions = ruleRegions;
            Roi = roi;
            HorizontalMarker = horMarker;
            MarkerType = markerType;
        }
    }
}
