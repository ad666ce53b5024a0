/*
 * Pushes the behavior's Visible value onto the bound shape view model's VisibleProperty, once at
 * start and again on every change of Visible.
 */
using ShapesControl.ViewModels;
using System;
using System.Reactive.Linq;
using System.Windows;
using UtilsDisposables;
using UtilsWpf;

namespace ShapesControl.Behaviors
{
    class StateBehavior : ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty EnabledProperty = PropDpEx.Register(nameof(Enabled));
        public bool Enabled { get { return (bool)GetValue(EnabledProperty); } set { SetValue(EnabledProperty, value); } }
        public static readonly DependencyProperty VisibleProperty = PropDpEx.Register(nameof(Visible));
        public bool Visible { get { return (bool)GetValue(VisibleProperty); } set { SetValue(VisibleProperty, value); } }
        public static readonly DependencyProperty ShapeProperty = PropDpEx.Register(nameof(Shape));
        public ShapeViewModel Shape { get { return (ShapeViewModel)GetValue(ShapeProperty); } set { SetValue(ShapeProperty, value); } }
        public StateBehavior() : base(ShapeProperty, EnabledProperty, VisibleProperty) { }

        protected override IDisposable RunAction()
        {

            var c = new CompositeTrack();

            // StartWith sends the current value, so the shape matches before Visible ever changes.
            // Each value is written straight to the dependency property on Shape, and failures in
            // the stream are only printed to the console.
            this.FromDependencyProperty<bool>(VisibleProperty).Select(_ => Visible).
                StartWith(Visible)
                .Subscribe(i => { Shape.SetValue(ShapeViewModel.VisibleProperty, i); }, exception => { Console.WriteLine(exception); }, c);


            return c;
        }


    }
}
