/*
 * Edits the crossing direction of one bound tripwire through a combo box. Each combo item carries
 * its TripwireDirectionType in Tag, so choosing an item writes that value to Source. Binding a new
 * tripwire selects the item that matches the tripwire's current direction. The control stays
 * disabled while no tripwire is bound.
 */
using System.Windows;
using System.Windows.Controls;
using VAnalytics.CYVIVIA.Model;
using VAnalytics.VaCommon.Shapes;
namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// TripwireControl.xaml.cs
    /// </summary>
    public partial class TripwireControl : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Adapters.Tripwire), typeof(TripwireControl),
            new PropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));
        protected static void OnSourceChanged(DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            var control = obj as TripwireControl;
            if (control == null)
                return;
            // When this callback runs, Source already holds the new value, so this line enables or
            // disables the control for the new tripwire.
            control.IsEnabled = control.Source != null;

            
            var tripwire = args.NewValue as Adapters.Tripwire;
           
            if (tripwire == null)
                return;
            switch (tripwire.DirectionType)
            {
                case Model.TripwireDirectionType.Right:
                    control.cbRight.IsSelected = true;
                    break;
                case Model.TripwireDirectionType.Left:
                    control.cbLeft.IsSelected = true;
                    break;
                case Model.TripwireDirectionType.AllDirections:
                    control.cbAllDir.IsSelected = true;
                    break;

                // For any other direction value, the previous selection is left as it is.
                default:
                    break;
            }
        }
        public Adapters.Tripwire Source
        {
            get { return (Adapters.Tripwire)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }


        public TripwireControl()
        {
            InitializeComponent();
            // The tags have to be set before any selection change, because the selection handler
            // casts the selected item's Tag to the direction type.
            cbLeft.Tag = Model.TripwireDirectionType.Left;
            cbRight.Tag = Model.TripwireDirectionType.Right;
            cbAllDir.Tag = Model.TripwireDirectionType.AllDirections;
            IsEnabled=Source != null;
            
        }

        private void cbxDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Source != null)
                Source.DirectionType = (Model.TripwireDirectionType)(cbxDirection.SelectedItem as ComboBoxItem).Tag;
        }

       
    }
}
