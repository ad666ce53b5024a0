/*
 * Keeps the attached Thumb's height equal to the behavior's Height property. RunAction first sets
 * the thumb to 80. After that, on each notification from ObserveSizeChanged, it writes Height back
 * whenever the thumb's height differs.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using Loggers;
using Microsoft.Xaml.Behaviors;
using UtilsWpf;

// ReSharper disable IdentifierTypo
// ReSharper disable InconsistentNaming

namespace Ixnotro.Resources.Theme.Controls.Behaviors
{
    internal class ThumbHeightBehavior : ReloadBehavior<Thumb>
    {
        public static readonly DependencyProperty HeightProperty =
            PropDpEx.Register(nameof(Height));

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public ThumbHeightBehavior() : base(HeightProperty)
        {
        }

        protected override IDisposable? RunAction()
        {
            AssociatedObject.Height = 80;
            AssociatedObject.ObserveSizeChanged().Subscribe(i =>
            {
                // Writing only on a mismatch avoids resetting a value that is already right; the
                // comparison is exact on doubles.
                if (AssociatedObject.Height != Height)
                {
                    AssociatedObject.Height = Height;
                }
            }, e => e.Log());

            return Disposable.Empty;
        }
    }
}
