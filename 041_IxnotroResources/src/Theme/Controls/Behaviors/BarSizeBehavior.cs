/*
 * Sizes the attached Rectangle as a bottom-aligned bar one unit wide whose height is Value percent
 * of 24. Value and Host are dependency properties handed to the ReloadBehavior base constructor,
 * and RunAction applies the sizing.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Xaml.Behaviors;
using UtilsWpf;

namespace Ixnotro.Resources.Theme.Controls.Behaviors
{
    internal class BarSizeBehavior : ReloadBehavior<Rectangle>
    {
        public static readonly DependencyProperty HostProperty =
            PropDpEx.Register(nameof(Host));

        public static readonly DependencyProperty ValueProperty =
            PropDpEx.Register(nameof(Value));

        public Border Host
        {
            get => (Border)GetValue(HostProperty);
            set => SetValue(HostProperty, value);
        }

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public BarSizeBehavior()
            : base(ValueProperty, HostProperty)
        {
        }

        protected override IDisposable? RunAction()
        {
            AssociatedObject.VerticalAlignment = VerticalAlignment.Bottom;
            AssociatedObject.Width = 1;
            // Dividing by 100.0 keeps the fraction: Value 50 gives 24 × 0.5 = 12, and Value 37
            // gives 8.88 rather than the 0 that integer division would give.
            AssociatedObject.Height = 24 * (Value / 100.0);

            return Disposable.Empty;
        }
    }
}
