/*
 * Clips the attached element to a rectangle of the behavior's Width and Height, with a 120×16
 * rounded notch cut out of the bottom centre. RunAction turns the two dependency properties into
 * observables, combines their latest values and rebuilds the clip on every change. Disposing the
 * returned subscription ends those updates, and errors in the pipeline are logged.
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

// ReSharper disable IdentifierTypo
// ReSharper disable InconsistentNaming

namespace Ixnotro.Resources.Theme.Controls.Behaviors
{
    internal class ExcludeTimeBehavior : ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty HeightProperty =
            PropDpEx.Register(nameof(Height));

        public static readonly DependencyProperty WidthProperty =
            PropDpEx.Register(nameof(Width));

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

        public ExcludeTimeBehavior() : base(WidthProperty, HeightProperty)
        {
        }

        protected override IDisposable? RunAction()
        {
            // StartWith seeds each stream with the current value, because CombineLatest emits only
            // after both sources have produced something; without it no clip appears until both
            // properties change.
            var hIn = this.FromDependencyProperty<double>(HeightProperty)
                .StartWith(Height);
            var wIn = this.FromDependencyProperty<double>(WidthProperty)
                .StartWith(Width);

            return hIn.CombineLatest(wIn, (height, width) => new
                {
                    width,
                    height
                })
                .Subscribe(it =>
                {
                    var actualHeight = it.height;
                    var controlWidth = it.width;
                    Rect r = default;
                    // The notch is centred horizontally and sits on the bottom edge: with Width
                    // 400 and Height 300 it spans X 140 to 260 and Y 284 to 300. 120 / 2 is
                    // integer division and gives 60.
                    r.X = controlWidth / 2 - 120 / 2;
                    r.Y = actualHeight - 16;
                    r.Height = 16;
                    r.Width = 120;
                    Rect r2 = default;
                    r2.X = 0;
                    r2.Y = 0;
                    r2.Height = actualHeight;
                    r2.Width = controlWidth;
                    // Radii of 6 round the notch's corners.
                    var rg2 = new RectangleGeometry(r, 6, 6);

                    var cg = new CombinedGeometry(new RectangleGeometry(r2), rg2);
                    // Exclude subtracts the notch from the full rectangle, so the notch area is
                    // not drawn.
                    cg.GeometryCombineMode = GeometryCombineMode.Exclude;
                    // Freezing makes the geometry immutable, so WPF need not track changes to it.
                    cg.Freeze();
                    AssociatedObject.Clip = cg;
                }, e => e.Log());
        }
    }
}
