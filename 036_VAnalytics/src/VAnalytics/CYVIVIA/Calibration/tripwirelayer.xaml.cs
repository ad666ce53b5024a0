/*
 * Hosts one TripwireShape for each tripwire in the bound Source collection and keeps the children
 * in step with it. Binding a new collection rebuilds all the shapes; later Add, Remove and Reset
 * notifications add or drop shapes individually. Each shape's SelectedMe event is forwarded as
 * SelectedId with that tripwire's guid, and the handler is detached when a shape leaves the grid.
 * SelectedIndex chooses which child is drawn as selected, and Update reapplies that choice on
 * load, when the index changes, and for other collection actions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using VAnalytics.VaCommon.Shapes;
using Point = System.Windows.Point;
using System;
using System.Collections.Specialized;

namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// TripwireLayer.xaml.cs
    /// </summary>
    public class TripwireLayer : Grid
    {

        /// <summary>
        /// This is an index into Children; the default of 0 selects the first shape, and a negative
        /// value leaves every shape unselected.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
DependencyProperty.Register("SelectedIndex", typeof(int), typeof(TripwireLayer),
  new PropertyMetadata(0, new PropertyChangedCallback(OnSelectedIndexChanged)));


        /// <summary>
        /// Raised with the guid of the tripwire whose shape reported itself selected, so hosts can
        /// react by id rather than by position.
        /// </summary>
        public event SelectedIdHandler SelectedId;
        public delegate void SelectedIdHandler(object sender, Guid id);
        private static void OnSelectedIndexChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var layer = d as TripwireLayer;
            if (layer == null)
                return;
            layer.Update(layer, null);
        }
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ObservableCollection<Adapters.Tripwire>), typeof(TripwireLayer),
    new PropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));
        private static void OnSourceChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var source = e.NewValue as ObservableCollection<Adapters.Tripwire>;

            var thisLayer = d as TripwireLayer;
            if (thisLayer == null)
                return;

            if (source == null)
            {
                ClearChildren(thisLayer);
                return;
            }

            ClearChildren(thisLayer);
            foreach (var item in source)
            {
                var controlItem = new TripwireShape
                {
                    Source = item
                };
                // The layer subscribes to each shape so that ClearChildren and the Remove branch
                // can unsubscribe it later.
                controlItem.SelectedMe += thisLayer.Item_SelectedMe;
                controlItem.IsEditable = true;
                thisLayer.Children.Add(controlItem);
            }

            
            // Later edits to the collection arrive through TripwiresOnCollectionChanged, and
            // Update then highlights the shape at SelectedIndex.
            thisLayer.Source.CollectionChanged += thisLayer.TripwiresOnCollectionChanged;
            thisLayer.Update(thisLayer, null);
        }

        /// <summary>
        /// Detaches the layer's SelectedMe handler from every TripwireShape child before clearing,
        /// so removed shapes no longer raise SelectedId.
        /// </summary>
        private static void ClearChildren(TripwireLayer canvas)
        {
            foreach (var child in canvas.Children)
            {
                var ch = child as TripwireShape;
                if(ch!=null)
                    ch.SelectedMe -= canvas.Item_SelectedMe;
            }

            canvas.Children.Clear();
        }

        public void Item_SelectedMe(object sender, EventArgs args)
        {
            var tripwire = sender as TripwireShape;
            if (tripwire == null)
                return;
            if (SelectedId != null)
                SelectedId(this, tripwire.Source.guid);
        }

        public TripwireLayer() : base()
        {
            // Running Update on load applies the SelectedIndex highlight to shapes that were added
            // before the layer was loaded.
            Loaded += Update;
        }

        /// <summary>
        /// Clears the selection on every child, then marks only the child at SelectedIndex, through
        /// both IsSelected and OnSelectedProperty; every child must be a TripwireShape, because the
        /// loop casts each one.
        /// </summary>
        private void Update(object sender, RoutedEventArgs e)
        {
            foreach (TripwireShape item in Children)
            {
                item.IsEditable = true;
                item.IsSelected = false;
                item.SetValue(Polygon.OnSelectedProperty, false);
            }
            // Only a negative index and an empty grid are ruled out here, so SelectedIndex has to
            // stay below Children.Count; for example, index 2 with three shapes selects the third.
            if (SelectedIndex >= 0 && Children.Count > 0)
            {
                var entryItem = Children[SelectedIndex] as TripwireShape;

                entryItem.IsSelected = true;
                entryItem.IsEditable = true;
                entryItem.SetValue(Polygon.OnSelectedProperty, true);
            }
        }
      

        public ObservableCollection<Adapters.Tripwire> Source
        {
            get { return (ObservableCollection<Adapters.Tripwire>)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Add appends a shape for each new item, Remove drops the shape bound to each removed
        /// item, Reset empties the layer, and Move or Replace only rerun Update.
        /// </summary>
        private void TripwiresOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (Adapters.Tripwire item in e.NewItems)
                {
                    TripwireShape shape = new TripwireShape();
                    shape.SelectedMe += Item_SelectedMe;
                    shape.Source = item;
                    // Сдвигаем вторую линию
                    if (Children.Count > 0)
                    {
                        // Each node is offset 10 right and 10 down from the matching node of the
                        // last shape, capped at the layer size, and pulled back 20 if the last
                        // shape was already on that edge. For example, (50,30) in a 400 by 300
                        // layer becomes (60,40), and a previous X of 400 gives 400 minus 20, which
                        // is 380.
                        shape.Nodes[0].X = (Children[Children.Count - 1] as TripwireShape).Nodes[0].X + 10;
                        shape.Nodes[0].X = Math.Min(ActualWidth, shape.Nodes[0].X);
                        if ((Children[Children.Count - 1] as TripwireShape).Nodes[0].X == ActualWidth)
                        {
                            shape.Nodes[0].X -= 20;
                        }
                            
                        shape.Nodes[0].Y = (Children[Children.Count - 1] as TripwireShape).Nodes[0].Y + 10;
                        shape.Nodes[0].Y = Math.Min(ActualHeight, shape.Nodes[0].Y);
                        if ((Children[Children.Count - 1] as TripwireShape).Nodes[0].Y == ActualHeight)
                        {
                            shape.Nodes[0].Y -= 20;
                        }
                        shape.Nodes[1].X = (Children[Children.Count - 1] as TripwireShape).Nodes[1].X + 10;
                        shape.Nodes[1].X = Math.Min(ActualWidth, shape.Nodes[1].X);
                        if ((Children[Children.Count - 1] as TripwireShape).Nodes[1].X == ActualWidth)
                        {
                            shape.Nodes[1].X -= 20;
                        }
                        shape.Nodes[1].Y = (Children[Children.Count - 1] as TripwireShape).Nodes[1].Y + 10;
                        shape.Nodes[1].Y = Math.Min(ActualHeight, shape.Nodes[1].Y);
                        if ((Children[Children.Count - 1] as TripwireShape).Nodes[1].Y == ActualHeight)
                        {
                            shape.Nodes[1].Y -= 20;
                        }
                        // The two nodes are then swapped, so the new line starts at the offset
                        // copy of the previous line's second node.
                        var bump = new Point(shape.Nodes[0].X, shape.Nodes[0].Y);
                        shape.Nodes[0].X = shape.Nodes[1].X;
                        shape.Nodes[0].Y = shape.Nodes[1].Y;

                        shape.Nodes[1].X = bump.X;
                        shape.Nodes[1].Y = bump.Y;
                    }
                    Children.Add(shape);
                }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (Adapters.Tripwire item in e.OldItems)
                {
                    // Only the first shape bound to the removed item is dropped; the break also
                    // stops the loop before it would continue over the changed Children
                    // collection.
                    foreach (TripwireShape shape in Children)
                    {
                        if (shape.Source == item)
                        {
                            shape.SelectedMe -= Item_SelectedMe;
                            Children.Remove(shape);
                            break;
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
                ClearChildren(this);
            else
                Update(this, null);
        }
    }
}
