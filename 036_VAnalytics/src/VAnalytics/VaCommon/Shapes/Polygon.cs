using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VAnalytics.VaCommon.Shapes
{
    /// <summary>
    /// A closed outline through its Nodes (two nodes give a line). The nodes are children of this
    /// canvas and can be dragged while IsEditable; any node move or change of the node list
    /// redraws the outline through OnMove.
    /// </summary>
    public class Polygon : Canvas
    {
        public static readonly DependencyProperty OnSelectedProperty =
            DependencyProperty.Register("OnSelected", typeof(bool), typeof(Polygon), new PropertyMetadata(false, (d, e) => ((Polygon)d).Redraw()));

        private readonly System.Windows.Shapes.Polygon _outline = new System.Windows.Shapes.Polygon { IsHitTestVisible = false };
        private ObservableCollection<Ellipse> _nodes = new ObservableCollection<Ellipse>();
        private bool _isEditable;
        private ContextMenu _ellipseContextMenu;

        public Brush OutlineBrush { get; set; } = Brushes.Yellow;
        public Brush SelectedBrush { get; set; } = Brushes.Red;

        public Polygon()
        {
            Background = Brushes.Transparent;
            Children.Add(_outline);
            _nodes.CollectionChanged += NodesOnCollectionChanged;
            OnChangedEditableMode(EventArgs.Empty);
        }

        /// <summary>
        /// Setting a collection shares it: edits of the nodes edit the collection's owner.
        /// </summary>
        public ObservableCollection<Ellipse> Nodes
        {
            get => _nodes;
            set
            {
                _nodes.CollectionChanged -= NodesOnCollectionChanged;
                foreach (var node in _nodes) Detach(node);
                _nodes = value ?? new ObservableCollection<Ellipse>();
                _nodes.CollectionChanged += NodesOnCollectionChanged;
                foreach (var node in _nodes) Attach(node);
                Redraw();
            }
        }

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                OnChangedEditableMode(EventArgs.Empty);
            }
        }

        public bool IsSelected
        {
            get => (bool)GetValue(OnSelectedProperty);
            set => SetValue(OnSelectedProperty, value);
        }

        /// <summary>
        /// Context menu of every node of this polygon.
        /// </summary>
        public ContextMenu EllipseContextMenu
        {
            get => _ellipseContextMenu;
            set
            {
                _ellipseContextMenu = value;
                foreach (var node in _nodes) node.ContextMenu = value;
            }
        }

        public ContextMenu PolygonContextMenu
        {
            get => ContextMenu;
            set => ContextMenu = value;
        }

        private void NodesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Ellipse node in e.OldItems) Detach(node);
            if (e.NewItems != null)
                foreach (Ellipse node in e.NewItems) Attach(node);
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                for (var i = Children.Count - 1; i >= 0; i--)
                    if (Children[i] is Ellipse old && !_nodes.Contains(old)) Detach(old);
                foreach (var node in _nodes) Attach(node);
            }
            Redraw();
        }

        private void Attach(Ellipse node)
        {
            if (Children.Contains(node)) return;
            // A node is shown by one polygon at a time.
            (VisualTreeHelper.GetParent(node) as Panel)?.Children.Remove(node);
            node.Moved += NodeOnMoved;
            if (_ellipseContextMenu != null) node.ContextMenu = _ellipseContextMenu;
            node.Visibility = _isEditable ? Visibility.Visible : Visibility.Hidden;
            Children.Add(node);
        }

        private void Detach(Ellipse node)
        {
            node.Moved -= NodeOnMoved;
            Children.Remove(node);
        }

        private void NodeOnMoved(object sender, EventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Fewer than two nodes draw nothing, so OnMove is raised only from two nodes on.
        /// </summary>
        private void Redraw()
        {
            if (_nodes.Count > 1) OnMove(EventArgs.Empty);
            else _outline.Points = new PointCollection();
        }

        /// <summary>
        /// Redraws the outline through the nodes in their order.
        /// </summary>
        protected virtual void OnMove(EventArgs args)
        {
            var points = new PointCollection();
            foreach (var node in _nodes) points.Add(new Point(node.X, node.Y));
            _outline.Points = points;
            _outline.Stroke = IsSelected ? SelectedBrush : OutlineBrush;
        }

        /// <summary>
        /// Nodes are shown, and the outline drawn thicker, only while the polygon is editable.
        /// </summary>
        protected virtual void OnChangedEditableMode(EventArgs args)
        {
            _outline.StrokeThickness = _isEditable ? 2 : 1;
            foreach (var node in _nodes) node.Visibility = _isEditable ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
