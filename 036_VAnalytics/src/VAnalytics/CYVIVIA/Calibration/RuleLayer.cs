/*
 * Grid that draws one RuleShape for each RuleRegion in an observable collection and keeps the
 * children in step with it. Setting Source rebuilds all children and subscribes to that
 * collection's changes. An added region gets a shape offset from the last child so the two do not
 * overlap exactly, and a removed region loses its shape. SelectedIndex makes the child at that
 * position selected and editable and every other child uneditable.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using VAnalytics.CYVIVIA.Adapters;

namespace VAnalytics.CYVIVIA.Calibration
{
    public class RuleLayer : Grid
    {
        /// <summary>
        /// -1 means no rule is selected.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(RuleLayer),
                                        new PropertyMetadata(-1, OnSelectedIndexChanged));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ObservableCollection<RuleRegion>), typeof(RuleLayer),
                                        new PropertyMetadata(null, OnSourceChanged));

        #region Properties

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layer = d as RuleLayer;
            if (layer == null)
                return;

            // Every child is cast to RuleShape here, and editing is turned off for all of them
            // before one is chosen.
            foreach (RuleShape rectangle in layer.Children)
                rectangle.IsEditable = false;

            // Children are built in the collection's order and new ones are appended, so the index
            // picks the shape of the rule at that position.
            if ((int)e.NewValue >= 0 && layer.Children.Count > 0)
            {
                var rule = layer.Children[(int)e.NewValue] as RuleShape;
                rule.IsSelected = true;
                rule.IsEditable = true;
            }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var src = e.NewValue as ObservableCollection<RuleRegion>;

            var layer = d as RuleLayer;
            if (layer == null)
                return;
            if (src == null)
            {
                layer.Children.Clear();
                return;
            }
            layer.Children.Clear();
            foreach (var rule in src)
            {
                var r = new RuleShape();
                r.Source = rule;
                layer.Children.Add(r);
            }

            // layer.Source already holds src at this point; the handler keeps the children in sync
            // with later adds and removes.
            layer.Source.CollectionChanged += layer.RulesOnCollectionChanged;
        }

        public ObservableCollection<RuleRegion> Source
        {
            get { return (ObservableCollection<RuleRegion>)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles only Add and Remove; other actions such as Reset leave the children unchanged.
        /// </summary>
        private void RulesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (RuleRegion rule in e.NewItems)
                {
                    var rs = new RuleShape()
                    {
                        Source = rule
                    };
                    if (Children.Count > 0)
                    {
                        //Offset
                        var xDir = 1;
                        var yDir = 1;
                        // The last shape's nodes are indexed by the new shape's node count, so
                        // both shapes are expected to have the same number of nodes.
                        for (var i = 0; i < rs.Nodes.Count; i++)
                        {
                            if (Math.Abs((Children[Children.Count - 1] as RuleShape).Nodes[i].X - ActualWidth) <
                                Double.Epsilon)
                                xDir = -1;
                            if (Math.Abs((Children[Children.Count - 1] as RuleShape).Nodes[i].Y - ActualHeight) <
                                Double.Epsilon)
                                yDir = -1;
                        }
                        for (var i = 0; i < rs.Nodes.Count; i++)
                        {
                            rs.Nodes[i].X = (Children[Children.Count - 1] as RuleShape).Nodes[i].X + 10 * xDir;
                            // Clamped only at the right and bottom edges; the left and top edges
                            // are not bounded.
                            rs.Nodes[i].X = Math.Min(ActualWidth, rs.Nodes[i].X);
                            rs.Nodes[i].Y = (Children[Children.Count - 1] as RuleShape).Nodes[i].Y + 10 * yDir;
                            rs.Nodes[i].Y = Math.Min(ActualHeight, rs.Nodes[i].Y);
                        }

                    }
                    Children.Add(rs);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (RuleRegion rule in e.OldItems)
                {
                    foreach (RuleShape area in Children)
                    {
                        // Matched by reference to the removed region.
                        if (area.Source == rule)
                        {
                            Children.Remove(area);
                            // Only the first shape with that source is removed, and the loop stops
                            // before Children is enumerated again after the change.
                            break;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
