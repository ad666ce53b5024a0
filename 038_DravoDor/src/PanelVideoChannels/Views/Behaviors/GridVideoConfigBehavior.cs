/*
 * Keeps a Grid's column and row definitions, and a set of divider lines, in step with the current
 * video panel layout config. RunAction maps each config to layout info and runs two subscriptions.
 * One redraws the lines on a canvas whenever the size or the layout changes. The other rebuilds
 * the grid definitions when the config changes. All subscriptions are collected in one track that
 * is returned for disposal.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Ixnotro.Common.Configs;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.Utils;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.PanelVideoChannels.Views.Behaviors
{
    internal class GridVideoConfigBehavior : ReloadBehavior<Grid>
    {
        /// <summary>
        /// Canvas that receives the divider lines. It must be set before the first redraw, since
        /// the redraw clears and fills its children.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LinesHostProperty = PropDpEx.Register(nameof(LinesHost));
        public Canvas LinesHost { get => (Canvas)GetValue(LinesHostProperty); set => SetValue(LinesHostProperty, value); }

        protected override IDisposable RunAction()
        {
            // Collects the config source and both subscriptions, so disposing the returned track
            // ends them together.
            CompositeTrack t = new CompositeTrack();
            var obs = t
               .AddNew(VideoPanelConfigManager.Get())
               .ObserveConfig
               .ObserveOnSafe(SynchronizationContext.Current)
               .ReplayShare();
            // Translucent white: alpha 0x44 out of 0xff, about 27 percent opacity.
            var linesBrush = new SolidColorBrush(Color.FromArgb(0x44, 0xff, 0xff, 0xff));
            // CombineLatest first emits once both a size change and a layout have arrived, then
            // again on each later change of either.
            SafeEx.Subscribe(AssociatedObject!
                .ObserveSizeChanged()
                .Select(i => i.NewSize)
                .CombineLatest(obs.Select(i => LayoutFactory.Instance.GetLayoutInfo(i.Current)), (size, grid) => new { size, grid }),
                it =>
                {
                    // Old lines are removed first so that redraws do not stack.
                    LinesHost.Children.Clear();
                    // Sizes come from ActualWidth and ActualHeight. For example, a width of 900
                    // with 3 columns gives cells 300 wide.
                    double cellWidth = AssociatedObject.ActualWidth / it.grid.Columns;
                    double cellHeight = AssociatedObject.ActualHeight / it.grid.Rows;
                    // Range(1, Columns - 1) draws only the inner dividers. For 3 columns, i is 1
                    // and 2, giving lines at x 300 and 600 for a width of 900. A single column
                    // draws none.
                    Enumerable.Range(1, it.grid.Columns - 1).ForEach(i =>
                    {
                        var line = new Line
                        {
                            Stroke = linesBrush,
                            StrokeThickness = 1,
                            X1 = cellWidth * i,
                            X2 = cellWidth * i,
                            Y1 = 0,
                            Y2 = AssociatedObject.ActualHeight
                        };
                        LinesHost.Children.Add(line);
                    }, e => LoggerEx.Log(e));
                    Enumerable.Range(1, it.grid.Rows - 1).ForEach(i =>
                    {
                        var line = new Line
                        {
                            Stroke = linesBrush,
                            StrokeThickness = 1,
                            X1 = 0,
                            X2 = AssociatedObject.ActualWidth,
                            Y1 = cellHeight * i,
                            Y2 = cellHeight * i
                        };
                        LinesHost.Children.Add(line);
                    }, e => LoggerEx.Log(e));
                }, e => LoggerEx.Log(e), t);

            // Rebuilds the definitions only when the config changed, skipping pairs where current
            // equals previous.
            SafeEx.Subscribe(obs.Where(it => it.Current != it.Previous), it =>
            {
                var layout = LayoutFactory.Instance.GetLayoutInfo(it.Current);
                AssociatedObject.ColumnDefinitions.Clear();
                Enumerable.Range(0, layout.Columns).ForEach(i =>
                {
                    // Every column gets a 1* width in the same shared size group, so the columns
                    // split the width equally, matching the lines drawn above.
                    var col = new ColumnDefinition { SharedSizeGroup = "columns", Width = new GridLength(1, GridUnitType.Star) };
                    AssociatedObject.ColumnDefinitions.Add(col);
                }, e => LoggerEx.Log(e));
                AssociatedObject.RowDefinitions.Clear();
                Enumerable.Range(0, layout.Rows).ForEach(i =>
                {
                    var col = new RowDefinition { SharedSizeGroup = "rows", Height = new GridLength(1, GridUnitType.Star) };
                    AssociatedObject.RowDefinitions.Add(col);
                }, e => LoggerEx.Log(e));
            }, e => LoggerEx.Log(e), t);

            return t;
        }
    }
}
