/*
 * Clips the attached element to a rectangle anchored at its top-left corner, taking its height
 * from the behavior's Height and its width from ScaleX. RunAction combines the latest Height,
 * Width and ScaleX values and replaces the clip each time any of them changes. Disposing the
 * returned subscription stops the updates, and pipeline errors are logged.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Loggers;
using Microsoft.Xaml.Behaviors;
using UtilsWpf;

// ReSharper disable InconsistentNaming
// ReSharper disable IdentifierTypo

namespace Ixnotro.Resources.Theme.Controls.Behaviors
{
    internal class SetClipRegionBehavior : ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty HeightProperty =
            PropDpEx.Register(nameof(Height));

        public static readonly DependencyProperty WidthProperty =
            PropDpEx.Register(nameof(Width));

        public static readonly DependencyProperty ScaleXProperty =
            PropDpEx.Register(nameof(ScaleX));

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public double Width
        {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public double ScaleX
        {
            get => (double)GetValue(ScaleXProperty);
            set => SetValue(ScaleXProperty, value);
        }

        public SetClipRegionBehavior() : base(WidthProperty, HeightProperty, ScaleXProperty)
        {
        }

        protected override IDisposable? RunAction()
        {
            // Each stream starts with the current value so the nested CombineLatest calls emit at
            // once instead of waiting for all three properties to change.
            var hIn = this.FromDependencyProperty<double>(HeightProperty)
                .StartWith(Height);
            var wIn = this.FromDependencyProperty<double>(WidthProperty)
                .StartWith(Width);
            var sIn = this.FromDependencyProperty<double>(ScaleXProperty)
                .StartWith(ScaleX);

            // Width is part of the combined value, so a Width change also rebuilds the clip.
            return hIn.CombineLatest(wIn, (height, width) => new
                {
                    width,
                    height
                })
                .CombineLatest(sIn, (size, scale) => new
                {
                    size,
                    scale,
                })
                .Subscribe(it =>
                {
                    Rect r = default;
                    r.X = 0;
                    r.Y = 0;
                    r.Height = it.size.height;
                    // ScaleX is used directly as the visible width: ScaleX 50 with Height 20
                    // leaves a 50×20 area at the top-left shown.
                    r.Width = it.scale;
                    AssociatedObject.Clip = new RectangleGeometry(r);
                }, e => e.Log());
        }
    }
}
