/*
 * Backs a list editor for rule regions, where the host supplies the Source collection and lbxRules
 * displays it. The add and remove handlers edit that collection directly. The list's selected
 * position is copied into the SelectedIndex property so other bound elements can follow the
 * current rule. A converter at the end shows millisecond values as seconds and turns edits back
 * into milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;
namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// RuleList.xaml.cs
    /// </summary>
    public partial class RuleList : UserControl
    {
        public static readonly DependencyProperty TripwiresProperty = DependencyProperty.Register("Tripwires", typeof(ObservableCollection<Adapters.Tripwire>), typeof(RuleList),
          new PropertyMetadata(null));
        public ObservableCollection<Adapters.Tripwire> Tripwires
        {
            get { return (ObservableCollection<Adapters.Tripwire>)GetValue(TripwiresProperty); }
            set { SetValue(TripwiresProperty, value); }
        }
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ObservableCollection<Adapters.RuleRegion>), typeof(RuleList),
            new PropertyMetadata(null, new PropertyChangedCallback(OnSourcePropertyChanged)));
        public ObservableCollection<Adapters.RuleRegion> Source
        {
            get { return (ObservableCollection<Adapters.RuleRegion>)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        private static void OnSourcePropertyChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// The default of -1 means no rule is selected; the value is written from the list box and
        /// after removals.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
      DependencyProperty.Register("SelectedIndex", typeof(Int32), typeof(UserControl),
        new UIPropertyMetadata(-1));

        public Int32 SelectedIndex
        {
            get { return (Int32)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }



        public RuleList()
        {
            InitializeComponent();
        }

        private void addRuleItem(object sender, RoutedEventArgs e)
        {
            if (Source == null)
                return;
            // New ids grow from the current maximum rather than the count, so they stay unique
            // after removals: ids 1, 2 and 5 give the new rule id 6, and an empty list gives 1.
            var num = 0;
            if (Source.Any())
                num = Source.Max(t => t.id);
            num++;

            // The name is the RuleRegion resource text followed by the id; every rule kind starts
            // enabled, with 10000 ms timers and a minimum crowd of 10.
            Adapters.RuleRegion newRule = new Adapters.RuleRegion
            {   Name = string.Format(FindResource("RuleRegion")?.ToString()+" {0}", num),
                id = num,
                IsCashDeskRule =true,
                IsCrowdRule=true,
                TimeTriggerCrowd=10000,
                CrowdSizeMin=10,
                IsQueueRule=true,
                IsLoiteringRule=true,
                LoiteringRuleTime=10000
            };
            Source.Add(newRule);
            // Selecting the new rule also updates SelectedIndex through lbxRules_SelectionChanged.
            lbxRules.SelectedItem = newRule;
        }

        private void removeRuleItem(object sender, RoutedEventArgs e)
        {
            if (Source == null)
                return;

            // The position is taken before removal and moved one back, so removing index 3 selects
            // index 2 in the list box. Results of 0 or below skip the list box and only set
            // SelectedIndex: removing the second item gives 0, removing the first gives -1, and
            // removing with nothing selected gives -2.
            int index = Source.IndexOf(lbxRules.SelectedItem as Adapters.RuleRegion) - 1;
            Source.Remove(lbxRules.SelectedItem as Adapters.RuleRegion);
            if (index > 0)
            {
                lbxRules.SelectedIndex = index;
                return;
            }
            SelectedIndex = index;
        }

        private void lbxRules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection passes -1 on to SelectedIndex.
            SelectedIndex = lbxRules.SelectedIndex;
        }

      
    }

    public class MsecToSecConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Divides by 1000 for display, so 10000 ms shows as 10; ConvertBack multiplies, so an
            // edited 2.5 is stored as 2500.
            return (double)value/1000;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value*1000;
        }
    }
}
