using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VAnalytics.VaCommon.Shapes;

namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// A trip wire drawn through the two nodes of its Source, labelled with its name at the
    /// middle. A click on it raises SelectedMe.
    /// </summary>
    public class TripwireShape : Polygon
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Adapters.Tripwire), typeof(TripwireShape),
            new PropertyMetadata(null, OnSourceChanged));

        private readonly TextBlock _label = new TextBlock { Background = Brushes.White, FontSize = 14 };

        public event EventHandler SelectedMe;

        public Adapters.Tripwire Source
        {
            get { return (Adapters.Tripwire)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public TripwireShape()
        {
            Children.Add(_label);
            MouseDown += (s, e) => SelectedMe?.Invoke(this, EventArgs.Empty);
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var shape = (TripwireShape)d;
            if (e.OldValue is Adapters.Tripwire old) old.PropertyChanged -= shape.SourceOnPropertyChanged;
            var tripwire = e.NewValue as Adapters.Tripwire;
            if (tripwire == null) return;
            shape.Nodes = tripwire.Nodes;
            shape._label.Text = tripwire.Name;
            tripwire.PropertyChanged += shape.SourceOnPropertyChanged;
        }

        private void SourceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _label.Text = Source.Name;
        }

        protected override void OnMove(EventArgs args)
        {
            Canvas.SetLeft(_label, (Nodes[0].X + Nodes[1].X) / 2);
            Canvas.SetTop(_label, (Nodes[0].Y + Nodes[1].Y) / 2);
            base.OnMove(args);
        }
    }
}
