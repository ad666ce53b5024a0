/*
 * Turns preview mouse-wheel events on an ItemsControl into a running offset stored in the Delta
 * property of the bound ThumbnailsContext.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;
using VideoArchive.ViewModels.Models;
using Loggers;

namespace VideoArchive.Views.Behaviors
{
    class HorizontalWheelScrollBehavior : ReloadBehavior<ItemsControl>
    {
        public static readonly DependencyProperty ContextProperty =
            PropDpEx.Register<HorizontalWheelScrollBehavior, ThumbnailsContext>("Context");

        public ThumbnailsContext Context
        {
            get => (ThumbnailsContext)GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        protected override IDisposable RunAction()
        {
            return AssociatedObject.ObserveMouseWheelPreview()
                .Subscribe(it =>
                {
                    var val = it.Delta + Context.Delta;
                    // The offset never goes above 0. For example, Delta -240 plus a wheel step of
                    // +360 gives 120, which is clamped to 0; a step of -120 gives -360.
                    val = val > 0 ? 0 : val;
                    Context.SetValue(ThumbnailsContext.DeltaProperty, val);
                }, e => e.Log());
        }
    }
}
