/*
 * Shows the editor for one rule region only while a region is bound: both the constructor and the
 * Source change callback set Visibility from whether Source is null. The private Apply and Back
 * helpers pass through to the bound region's own Apply and Back methods.
 */
using System.Windows;
using System.Windows.Controls;
namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// RuleRegionControl.xaml.cs
    /// </summary>
    public partial class RuleRegionControl : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Adapters.RuleRegion), typeof(RuleRegionControl),
            new PropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));

        
        protected static void OnSourceChanged(DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            var control = obj as RuleRegionControl;
            if (control == null)
                return;

            // Null, or any value that is not a RuleRegion, collapses the control, so it takes no
            // layout space.
            if (args.NewValue as Adapters.RuleRegion == null)
            {
                control.Visibility = Visibility.Collapsed;
                return;
            }

            control.Visibility = Visibility.Visible;

        }
        public Adapters.RuleRegion Source
        {
            get { return (Adapters.RuleRegion)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public RuleRegionControl()
        {
            InitializeComponent();

            // Sets the starting visibility to match Source, because the change callback runs only
            // on later changes to the value.
            if (Source != null)
                Visibility = Visibility.Visible;
            else

                Visibility = Visibility.Collapsed;
        }

        
        private void Apply()
        {
            Source.IsCashDeskRule = true;
            if (Source != null)
                Source.Apply();
        }

        private void Back()
        {
            if (Source != null)
                Source.Back();
        }
    }
}
