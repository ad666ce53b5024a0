/*
 * Scrolls the attached ScrollViewer one line at a time while something is dragged near its top or
 * bottom edge. When the viewer did not already accept drops, it is switched to allow drops so drag
 * events arrive. A second handler then refuses the drop itself.
 */
using Loggers;
using System;
using System.Windows;
using System.Windows.Controls;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Behaviors
{
    public class DragScrollViewBehavior : ReloadBehavior<ScrollViewer>
    {

        /// <summary>
        /// Sets the edge band in pixels that triggers scrolling; the default is 20.
        /// </summary>
        public static readonly DependencyProperty DragScrollToleranceProperty =
    DependencyProperty.Register("DragScrollTolerance", typeof(int), typeof(DragScrollViewBehavior), new PropertyMetadata(20));

        public int DragScrollTolerance
        {
            get => (int)GetValue(DragScrollToleranceProperty);
            set => SetValue(DragScrollToleranceProperty, value);
        }

        protected override IDisposable RunAction()
        {
            CompositeTrack track = new CompositeTrack();
            SafeEx.Subscribe(AssociatedObject.ObservePreviewDragOver(), (DragEventArgs e) =>
            {
                double num = e.GetPosition(AssociatedObject).Y;
                // Worked example with tolerance 20 and ActualHeight 300: Y below 20 scrolls up and
                // Y above 280 scrolls down. Each PreviewDragOver event scrolls by one line.
                if (num < DragScrollTolerance)
                {
                    AssociatedObject.LineUp();
                }
                else if (num > AssociatedObject.ActualHeight - DragScrollTolerance)
                {
                    AssociatedObject.LineDown();
                }
            }, exception => Logger.Log(exception), track);

            if (!AssociatedObject.AllowDrop)
            {
                AssociatedObject.AllowDrop = true;
                // AllowDrop had to be enabled only so drag events are raised. Any DragOver that no
                // other handler marked as handled is therefore shown as "no drop".
                SafeEx.Subscribe(AssociatedObject.ObserveDragOver(), e =>
                {
                    if(!e.Handled)
                    {
                        e.Effects = DragDropEffects.None;
                        e.Handled = true;
                    }
                    
                }, exception => Logger.Log(exception), track);
            }
            return track;
        }
    }
}
