/*
 * User control for the calibration overlay, which holds the model, the tripwire and rule region
 * collections, the edit flags and the selected indices as dependency properties so each can take a
 * binding or style. Only Source has a change handler that does any work. It forces a full garbage
 * collection each time Source changes. The other properties only store values; the code here does
 * not react to their changes.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using VAnalytics.CYVIVIA.Adapters;
using VAnalytics.VaCommon.Shapes;
using VAnalytics.VaCommon.Tools;

namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// Interaction logic for ModelLayer.xaml
    /// </summary>
    public partial class ModelLayer : UserControl
    {

        /// <summary>
        /// Defaults to false; nothing here reads it.
        /// </summary>
        public static readonly DependencyProperty IsTopProfileProperty = DependencyProperty.Register(nameof(IsTopProfile), typeof(bool), typeof(ModelLayer));
        /// <summary>
        /// Any change to Source, including one to null, starts a full blocking collection through
        /// PropertySourceChanged.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(Adapters.Model), typeof(ModelLayer), new PropertyMetadata(null, PropertySourceChanged));
        /// <summary>
        /// Replacing the collection raises no handler here; only the value is stored.
        /// </summary>
        public static readonly DependencyProperty TripwireSourceProperty = DependencyProperty.Register(nameof(TripwireSource), typeof(ObservableCollection<Tripwire>), typeof(ModelLayer), new PropertyMetadata(null));
        public static readonly DependencyProperty RuleSourceProperty = DependencyProperty.Register(nameof(RuleSource), typeof(ObservableCollection<RuleRegion>), typeof(ModelLayer), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false, so regions start out locked until a binding or setter turns editing
        /// on.
        /// </summary>
        public static readonly DependencyProperty IsEditableRoiProperty =
            DependencyProperty.Register(
                nameof(IsEditableRoi),
                typeof(bool),
                typeof(ModelLayer),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsEditableMarkerProperty =
            DependencyProperty.Register(
                nameof(IsEditableMarker),
                typeof(bool),
                typeof(ModelLayer),
                new PropertyMetadata(false, (o, v) =>
                {
                }));

        /// <summary>
        /// -1 means no rule is selected, the same convention a ListBox uses for SelectedIndex.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexRuleProperty = DependencyProperty.Register(
            nameof(SelectedIndexRule),
            typeof(int),
            typeof(ModelLayer),
            new PropertyMetadata(-1));
        /// <summary>
        /// -1 means no tripwire is selected; an index is valid only within the bound
        /// TripwireSource.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexTripwireProperty = DependencyProperty.Register(
            nameof(SelectedIndexTripwire),
            typeof(int),
            typeof(ModelLayer),
            new PropertyMetadata(-1));

        public bool IsTopProfile
        {
            get { return (bool)GetValue(IsTopProfileProperty); }
            set { SetValue(IsTopProfileProperty, value); }
        }
        /// <summary>
        /// The sender is checked as a ModelLayer before the collection; the cast result itself is
        /// not used.
        /// </summary>
        static void PropertySourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ModelLayer model)) return;
            // GC.Collect blocks the calling UI thread until the collection finishes.
            GC.Collect();
        }

        public Adapters.Model Source
        {
            get { return (Adapters.Model)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ObservableCollection<Tripwire> TripwireSource
        {
            get { return (ObservableCollection<Tripwire>)GetValue(TripwireSourceProperty); }
            set { SetValue(TripwireSourceProperty, value); }
        }
        public ObservableCollection<RuleRegion> RuleSource
        {
            get { return (ObservableCollection<RuleRegion>)GetValue(RuleSourceProperty); }
            set { SetValue(RuleSourceProperty, value); }
        }

        public bool IsEditableRoi
        {
            get { return (bool)GetValue(IsEditableRoiProperty); }
            set { SetValue(IsEditableRoiProperty, value); }
        }
        public bool IsEditableMarker
        {
            get { return (bool)GetValue(IsEditableMarkerProperty); }
            set { SetValue(IsEditableMarkerProperty, value); }
        }

        public int SelectedIndexRule
        {
            get { return (int)GetValue(SelectedIndexRuleProperty); }
            set { SetValue(SelectedIndexRuleProperty, value); }
        }

        public int SelectedIndexTripwire
        {
            get { return (int)GetValue(SelectedIndexTripwireProperty); }
            set { SetValue(SelectedIndexTripwireProperty, value); }
        }

        public ModelLayer()
        {
            // InitializeComponent builds the child elements, which CalibrationView reaches through
            // fields such as tripwireLayer and MarkersPanel.
            InitializeComponent();
        }
    }
}
