using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// The trip wires of the model, with add, remove and the direction of the selected one.
    /// </summary>
    public partial class TripwireList : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ObservableCollection<Adapters.Tripwire>), typeof(TripwireList),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(TripwireList),
            new PropertyMetadata(-1, (d, e) => ((TripwireList)d).lbxTripwires.SelectedIndex = (int)e.NewValue));

        public ObservableCollection<Adapters.Tripwire> Source
        {
            get { return (ObservableCollection<Adapters.Tripwire>)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public TripwireList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The new wire gets one more than the largest id, and is selected.
        /// </summary>
        private void addTripwireItem(object sender, RoutedEventArgs e)
        {
            if (Source == null)
                return;
            var num = (Source.Any() ? Source.Max(t => t.id) : 0) + 1;
            var tripwire = new Adapters.Tripwire
            {
                Name = string.Format(TryFindResource("Tripwire")?.ToString() + " {0}", num),
                id = num
            };
            Source.Add(tripwire);
            lbxTripwires.SelectedItem = tripwire;
        }

        private void removeTripwireItem(object sender, RoutedEventArgs e)
        {
            if (Source == null)
                return;
            Source.Remove(lbxTripwires.SelectedItem as Adapters.Tripwire);
        }

        private void lbxTripwires_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedIndex = lbxTripwires.SelectedIndex;
        }
    }
}
