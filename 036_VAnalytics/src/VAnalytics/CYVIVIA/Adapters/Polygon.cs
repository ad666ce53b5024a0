using System.Collections.Generic;
using System.Collections.ObjectModel;
using VeldaNia.Common;
using VAnalytics.VaCommon.Shapes;

namespace VAnalytics.CYVIVIA.Adapters
{
    /// <summary>
    /// Edits a list of screen points as draggable nodes; Apply truncates them to whole pixels.
    /// </summary>
    public class Polygon : Adapter<Vector<Point>>
    {
        public ObservableCollection<Ellipse> Nodes { get; } = new ObservableCollection<Ellipse>();

        public Polygon()
        {
            _data = new Vector<Point>();
        }

        public Polygon(Vector<Point> points)
        {
            Data = points;
        }

        public override void Apply()
        {
            _data.Clear();
            foreach (var p in ToPoints(Nodes)) _data.Add(p);
            base.Apply();
        }

        public override void Back()
        {
            FillNodes(Nodes, _data);
            base.Back();
        }

        internal static IEnumerable<Point> ToPoints(IEnumerable<Ellipse> nodes)
        {
            foreach (var node in nodes) yield return new Point((int)node.X, (int)node.Y);
        }

        internal static Vector<Point> ToVector(IEnumerable<Ellipse> nodes)
        {
            var res = new Vector<Point>();
            foreach (var p in ToPoints(nodes)) res.Add(p);
            return res;
        }

        internal static void FillNodes(ObservableCollection<Ellipse> nodes, IEnumerable<Point> points)
        {
            nodes.Clear();
            foreach (var p in points) nodes.Add(new Ellipse { X = p.X, Y = p.Y });
        }
    }
}
