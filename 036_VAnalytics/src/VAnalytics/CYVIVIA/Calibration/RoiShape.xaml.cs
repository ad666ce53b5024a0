/*
 * Editable region-of-interest polygon whose corner nodes the user can add and remove. The
 * constructor builds a remove context menu for nodes and an add context menu for the polygon. It
 * also handles double-click, which removes the node under the mouse or adds one on the nearest
 * edge. A child Canvas holds a Polygon rebuilt from the nodes on each render and each edit, filled
 * only while editing. Removal is refused once three or fewer nodes remain.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Shapes = VAnalytics.VaCommon.Shapes;

namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    ///     Логика взаимодействия для RoiShape.xaml
    /// </summary>
    public partial class RoiShape
    {
        /// <summary>
        /// Holds only the fill polygon; FillRoi clears it and adds a new one each time.
        /// </summary>
        private Canvas newLayer = new Canvas();

        /// <summary>
        /// Semi-transparent fill (alpha 75 of 255) used only in edit mode.
        /// </summary>
        public Brush EditableBrush =
            new SolidColorBrush(new Color() { A = 75, R = 20, G = 20, B = 140 });

        #region ctor

        public RoiShape()
        {
            var nsFilterContextMenu = new ContextMenu();
            var item = new MenuItem { Header = TryFindResource("Remove_Node") };
            item.Click += removeClick;
            nsFilterContextMenu.Items.Add(item);
            EllipseContextMenu = nsFilterContextMenu;

            nsFilterContextMenu = new ContextMenu();
            item = new MenuItem { Header = TryFindResource("Add_Node") };
            item.Click += addNodeClick;
            nsFilterContextMenu.Items.Add(item);
            PolygonContextMenu = nsFilterContextMenu;

            MouseDown += (s, e) =>
            {
                // Double-click does nothing unless editing is on.
                if (e.ClickCount == 2 && IsEditable)
                {
                    var mouvePos = Mouse.GetPosition(this);

                    Shapes.Ellipse findNode = null;
                    foreach (var node in Nodes)
                    {
                        if (node.IsMouseOver)
                        {
                            findNode = node;
                            break;
                        }
                    }
                    // With more than three nodes a double-clicked node is removed. Otherwise a
                    // node is added at the mouse, even when a node was hit and only three remain.
                    if (findNode != null && Nodes.Count > 3)
                        Nodes.Remove(findNode);
                    else addNodeClick(null, null);
                }
            };

            InitializeComponent();

            Children.Add(newLayer);
        }

        #endregion

        #region Methods

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Forces OnRender, so the fill is rebuilt from the node positions on every mouse move.
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            FillRoi(IsEditable ? EditableBrush : null); //fillRegion
        }

        public void SetIsEditable(bool isEditable)
        {
            IsEditable = isEditable;
            FillRoi(isEditable ? EditableBrush : null);
        }

        /// <summary>
        /// Inserts a node at the mouse position on the polygon edge nearest to it, with the closing
        /// edge from last to first included.
        /// </summary>
        private void addNodeClick(object sender, RoutedEventArgs e)
        {
            var minPath = double.MaxValue;
            double path;
            var index = 0;

            var mousePos = Mouse.GetPosition(this);

            // Edge from node i-1 to node i; choosing index i inserts the new node between those
            // two.
            for (var i = 1; i < Nodes.Count; i++)
            {
                path = RuleShape.SegmentDistToPoint(new Point(Nodes[i - 1].X, Nodes[i - 1].Y),
                    new Point(Nodes[i].X, Nodes[i].Y),
                    mousePos);

                if (path < minPath)
                {
                    minPath = path;
                    index = i;
                }
            }
            // Closing edge from the last node to the first, which needs at least one node. If it
            // wins, index 0 puts the new node at the front, between last and first in cyclic
            // order. Example: for A,B,C,D, a mouse near B–C gives index 2 and A,B,N,C,D; near D–A
            // it gives N,A,B,C,D.
            path = RuleShape.SegmentDistToPoint(new Point(Nodes[Nodes.Count - 1].X, Nodes[Nodes.Count - 1].Y),
                new Point(Nodes[0].X, Nodes[0].Y),
                mousePos);
            // The strict comparison keeps the earlier edge on a tie, so the closing edge wins only
            // when it is strictly closer.
            if (path < minPath)
            {
                minPath = path;
                index = 0;
            }
            Nodes.Insert(index, new Shapes.Ellipse()
            {
                X = mousePos.X,
                Y = mousePos.Y
            });
            SetIsEditable(true);
        }

        private void removeClick(object sender, RoutedEventArgs e)
        {
            // The PlacementTarget of the opened menu is the ellipse it was opened on; -1 means
            // that ellipse is not in Nodes.
            var index = Nodes.IndexOf(((sender as MenuItem).Parent as ContextMenu).PlacementTarget as Shapes.Ellipse);

            if (index > -1 && Nodes.Count > 3)
                Nodes.RemoveAt(index);
            SetIsEditable(true);
        }

        /// <summary>
        /// Rebuilds the fill polygon from the current nodes; a null brush leaves it unfilled.
        /// </summary>
        private void FillRoi(Brush brush)
        {
            var bgrnd = new Polygon();
            Nodes.Select(i => new Point { X = i.X, Y = i.Y }).ToList().ForEach(i => bgrnd.Points.Add(i));
            bgrnd.Fill = brush;

            newLayer.Children.Clear();
            newLayer.Children.Add(bgrnd);
        }

        #endregion
    }
}
