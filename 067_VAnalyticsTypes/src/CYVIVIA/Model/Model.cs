using System;
using System.Collections.Generic;
using VeldaNia.Calibration;
using VeldaNia.Common;

namespace VAnalytics.CYVIVIA.Model
{
    /// <summary>
    /// A ModelOnvif in screen pixels for the calibration editor. Parent is the model it came
    /// from; ToModelOnvif writes the edited shapes back into it. Calibration values are edited on
    /// Parent directly.
    /// </summary>
    public class Model
    {
        public ModelOnvif Parent;
        public System.Drawing.Point ScreenSize;
        public Vector<Point> Roi = new Vector<Point>();
        public HorizontalMarker HorizontalMarker = new HorizontalMarker();
        public List<Tripwire> tripwires = new List<Tripwire>();
        public List<RuleRegion> ruleRegions = new List<RuleRegion>();

        public Model( ModelOnvif parent, System.Drawing.Size screenSize )
        {
            Parent = parent;
            ScreenSize = new System.Drawing.Point( screenSize.Width, screenSize.Height );

            foreach( var p in parent.Roi.Points ) Roi.Add( FromOnvif( p ) );

            HorizontalMarker.length = parent.HorizontalMarker.Length;
            HorizontalMarker.p1 = FromOnvif( parent.HorizontalMarker.Line.P1 );
            HorizontalMarker.p2 = FromOnvif( parent.HorizontalMarker.Line.P2 );

            foreach( var t in parent.tripwires )
            {
                tripwires.Add( new Tripwire
                {
                    id = t.id, guid = t.guid, name = t.name, direction = t.direction,
                    doubleCrossingEnable = t.doubleCrossingEnable, crossingNotification = t.crossingNotification,
                    points = FromOnvif( t.points )
                } );
            }

            foreach( var r in parent.ruleRegions )
            {
                ruleRegions.Add( new RuleRegion
                {
                    id = r.id, guid = r.guid, name = r.name, rules = r.rules, points = FromOnvif( r.points )
                } );
            }
        }

        /// <summary>
        /// Replaces Parent's shapes with this model's, converted back to normalised coordinates,
        /// and returns Parent.
        /// </summary>
        public ModelOnvif ToModelOnvif()
        {
            Parent.Roi.Points = ToOnvif( Roi );

            Parent.HorizontalMarker.Length = HorizontalMarker.length;
            Parent.HorizontalMarker.Line = new LineF( ToOnvif( HorizontalMarker.p1 ), ToOnvif( HorizontalMarker.p2 ) );

            Parent.tripwires.Clear();
            foreach( var t in tripwires )
            {
                Parent.tripwires.Add( new TripwireOnvif
                {
                    id = t.id, guid = t.guid, name = t.name, direction = t.direction,
                    doubleCrossingEnable = t.doubleCrossingEnable, crossingNotification = t.crossingNotification,
                    points = ToOnvif( t.points )
                } );
            }

            Parent.ruleRegions.Clear();
            foreach( var r in ruleRegions )
            {
                Parent.ruleRegions.Add( new RuleRegionOnvif
                {
                    id = r.id, guid = r.guid, name = r.name, rules = r.rules, points = ToOnvif( r.points )
                } );
            }

            return Parent;
        }

        private Point FromOnvif( PointF p )
        {
            return CoordinatesConverter.FromOnvif( p, ScreenSize );
        }

        private PointF ToOnvif( Point p )
        {
            return CoordinatesConverter.ToOnvif( p, ScreenSize );
        }

        private Vector<Point> FromOnvif( Vector<PointF> points )
        {
            var result = new Vector<Point>();
            foreach( var p in points ) result.Add( FromOnvif( p ) );
            return result;
        }

        private Vector<PointF> ToOnvif( Vector<Point> points )
        {
            var result = new Vector<PointF>();
            foreach( var p in points ) result.Add( ToOnvif( p ) );
            return result;
        }
    }

    /// <summary>
    /// Horizontal marker in screen pixels; length is the real length it stands for.
    /// </summary>
    public class HorizontalMarker
    {
        public double length;
        public Point p1 = new Point();
        public Point p2 = new Point();
    }

    /// <summary>
    /// Trip wire in screen pixels.
    /// </summary>
    public class Tripwire
    {
        public int id;
        public Guid guid;
        public string name;
        public Vector<Point> points = new Vector<Point>();
        public TripwireDirectionType direction = TripwireDirectionType.Both;
        public int doubleCrossingEnable;
        public bool crossingNotification;
    }

    /// <summary>
    /// Rule region in screen pixels.
    /// </summary>
    public class RuleRegion
    {
        public int id;
        public Guid guid;
        public string name;
        public Vector<Point> points = new Vector<Point>();
        public Rules rules = new Rules();
    }
}
