/*
 * Code-behind of a calibration settings panel that edits a Model through an Adapters.Model wrapper
 * and switches the panel between exclusive editing modes. Assigning Model wraps it in Source. The
 * Source change callback hands the tripwire and rule collections to the list properties, and the
 * setter then loads the calibration type and manual parameters into the controls. The current mode
 * is a static value whose setter raises a static event, and every constructed panel's
 * ChangeLayoutFromAction listens to that event, so a mode change reaches all panels. Apply writes
 * the edits and calibration back to the model and raises OnApplyModel, while cancel rebuilds
 * Source from the last applied model.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VeldaNia.Calibration;
using Loggers;
using VAnalytics.CYVIVIA.Adapters;
using VAnalytics.CYVIVIA.Model;
using VAnalytics.VaCommon.Tools;

namespace VAnalytics.CYVIVIA.Calibration
{
    public partial class ModelSettings
    {
        /// <summary>
        /// Editing modes of the panel; ChangeLayoutFromAction decides for each one which editing
        /// flags are set and which expanders are open.
        /// </summary>
        public enum Actions
        {
            None,

            /// <summary>
            ///     Region of interest
            /// </summary>
            ROI,

            HorisontalMarker,

            /// <summary>
            ///     Поясная линия
            /// </summary>
            Tripwire,

            RuleRegion,

            StaffColor,

            CalibrationParam
        }

        #region Constantas

        /// <summary>
        /// Changing Source runs PropertySourceChanged, which copies the new adapter's Tripwires and
        /// RuleRegions into TripwireSource and RuleSource.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Adapters.Model), typeof(ModelSettings),
                                        new PropertyMetadata(null, PropertySourceChanged));

        public static readonly DependencyProperty TripwireSourceProperty =
            DependencyProperty.Register("TripwireSource", typeof(ObservableCollection<Adapters.Tripwire>), typeof(ModelSettings));

        public static readonly DependencyProperty RuleSourceProperty =
            DependencyProperty.Register("RuleSource", typeof(ObservableCollection<Adapters.RuleRegion>), typeof(ModelSettings));

        public static readonly DependencyProperty IsEditableRoiProperty =
            DependencyProperty.Register("IsEditableRoi", typeof(bool), typeof(ModelSettings), new PropertyMetadata(false));

        public static readonly DependencyProperty IsEditableMarkerProperty =
            DependencyProperty.Register("IsEditableMarker", typeof(bool), typeof(ModelSettings), new PropertyMetadata(false));

        /// <summary>
        /// -1 is the no-selection value; ChangeLayoutFromAction sets this to 0 or -1 depending on
        /// the mode.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexRuleProperty =
            DependencyProperty.Register("SelectedIndexRule", typeof(int), typeof(ModelSettings),
                                        new UIPropertyMetadata(-1));

        public static readonly DependencyProperty SelectedIndexTripwireProperty =
            DependencyProperty.Register("SelectedIndexTripwire", typeof(int), typeof(ModelSettings), new PropertyMetadata(-1));

        #endregion

        #region Fields

        /// <summary>
        /// Static, so one mode is shared by every ModelSettings instance.
        /// </summary>
        private static Actions _currentAction = Actions.None;

        /// <summary>
        /// Last model assigned or applied. Cancel rebuilds Source from it, so edits made through
        /// Source are lost until Apply copies Source.Data back here.
        /// </summary>
        private Model.Model _model;

        #endregion

        #region Properties

        public CoordinateConverter CoordinateConverter { get; set; }

        /// <summary>
        /// The setter raises OnActionChanged even when the value is unchanged, so each subscribed
        /// panel lays itself out again.
        /// </summary>
        public static Actions CurrentAction
        {
            get { return _currentAction; }
            set
            {
                _currentAction = value;
                OnActionChanged(_currentAction);
            }
        }

        public Model.Model Model
        {
            get { return _model; }
            set
            {
                _model = value;
                // The adapter takes CoordinateConverter as it is at this moment, so
                // CoordinateConverter has to be set before Model. Assigning Source runs
                // PropertySourceChanged, which fills TripwireSource and RuleSource before
                // SelectRule picks the first items.
                Source = new Adapters.Model(CoordinateConverter) { Data = value };

                SelectRule();
                if (_model.Parent.CalibrationType == CalibrationTypes.Manual)
                    rbManualCalibrate.IsChecked = true;
                else
                    rbHorizontalMarkerCalibrate.IsChecked = true;
                // HalfViewAngle is stored in radians and shown in degrees: 0.5236 rad is displayed
                // as 30, and Apply converts it back.
                numHalfViewAngle.Value = _model.Parent.CalibrationParameters.HalfViewAngle * 180 / Math.PI;
                numCameraHeight.Value = _model.Parent.CalibrationParameters.CameraHeight;
            }
        }

        /// <summary>
        /// Dependency property callback for SourceProperty that pushes the new adapter's
        /// collections into the list sources.
        /// </summary>
        private static void PropertySourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var questionView = d as ModelSettings;
            if (questionView == null)
                return;

            var source = e.NewValue as Adapters.Model;

            questionView.TripwireSource = source.Tripwires;
            questionView.RuleSource = source.RuleRegions;
        }

        public Adapters.Model Source
        {
            get { return (Adapters.Model)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        public ObservableCollection<Adapters.Tripwire> TripwireSource
        {
            get { return (ObservableCollection<Adapters.Tripwire>)GetValue(TripwireSourceProperty); }
            set { SetValue(TripwireSourceProperty, value); }
        }
        public ObservableCollection<Adapters.RuleRegion> RuleSource
        {
            get { return (ObservableCollection<Adapters.RuleRegion>)GetValue(RuleSourceProperty); }
            set { SetValue(RuleSourceProperty, value); }
        }
        /// <summary>
        /// Static event that starts with a no-op handler, so raising it never finds it empty; each
        /// constructed panel adds its own handler.
        /// </summary>
        public static event ActionChanged OnActionChanged = i => { };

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

        /// <summary>
        ///     Выбранный индекс правила.
        /// </summary>
        public int SelectedIndexRule
        {
            get { return (int)GetValue(SelectedIndexRuleProperty); }
            set { SetValue(SelectedIndexRuleProperty, value); }
        }

        /// <summary>
        ///     Выбранный индекс пояса.
        /// </summary>
        public int SelectedIndexTripwire
        {
            get { return (int)GetValue(SelectedIndexTripwireProperty); }
            set { SetValue(SelectedIndexTripwireProperty, value); }
        }

        #endregion

        #region Delegates

        public delegate void ActionChanged(Actions action);

        // Объявляем тип делегата для обработчика события:
        public delegate void ApplyModelEventHandler();

        // Объявляем экземпляр делегата для обработчика события:
        public event ApplyModelEventHandler OnApplyModel = () => { };

        #endregion

        #region ctor

        public ModelSettings()
        {
            InitializeComponent();

            // Subscribes to the static event, so this panel follows CurrentAction whichever
            // instance sets it.
            OnActionChanged += ChangeLayoutFromAction;
            Loaded += OnLoaded;
        }

        #endregion

        #region Methods

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
        }

        /// <summary>
        /// Selects the first rule and the first tripwire when there are any. Any exception, for
        /// example one caused by a null Source, is logged instead of propagated.
        /// </summary>
        private void SelectRule()
        {
            try
            {
                if (Source.RuleRegions.Count != 0)
                    ruleList.lbxRules.SelectedIndex = 0;
                if (Source.Tripwires.Count != 0)
                    tripwireList.lbxTripwires.SelectedIndex = 0;
            }
            catch (Exception exc)
            {
                LoggerEx.Log(exc);
            }
        }

        /// <summary>
        /// Commits the adapter's edits first, then stores on the model's parent the calibration
        /// chosen by the radio buttons.
        /// </summary>
        public void Apply()
        {
            Source.Apply();
            // Takes the adapter's data as the new baseline that cancel returns to.
            _model = Source.Data;
            _model.Parent.CalibrationType = rbHorizontalMarkerCalibrate.IsChecked.Value ? CalibrationTypes.Horisontal : CalibrationTypes.Manual;
            switch (_model.Parent.CalibrationType)
            {
                case CalibrationTypes.Manual:
                    // Manual mode fixes the slope at 89 degrees (89/180·π ≈ 1.553 rad) and reads
                    // view angle and height from the numeric fields; Value.Value throws if a field
                    // holds no value.
                    _model.Parent.CalibrationParameters.SlopeAngle = 89 / 180d * Math.PI;
                    // Degrees back to radians: 30 gives about 0.5236.
                    _model.Parent.CalibrationParameters.HalfViewAngle = numHalfViewAngle.Value.Value * Math.PI / 180;
                    _model.Parent.CalibrationParameters.CameraHeight = numCameraHeight.Value.Value;
                    break;
                case CalibrationTypes.Horisontal:
                    // Replaces the whole parameter object with one computed from the frame ratio
                    // and the horizontal marker, so the numeric fields play no part in this mode.
                    var b = Calibrator.CalibrateByHorizontalMarker(_model.Parent.Ratio, _model.Parent.HorizontalMarker,3);
                    _model.Parent.CalibrationParameters = b;

                    break;
                default:
                    break;
            }
            // Called directly instead of through CurrentAction, so the static mode and the other
            // panels keep their state.
            ChangeLayoutFromAction(Actions.None);
            if (OnApplyModel != null)
                OnApplyModel();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Throws away uncommitted edits by wrapping the last applied model in a fresh adapter.
            Source = new Adapters.Model(CoordinateConverter) { Data = _model };
            // Goes through CurrentAction, so every subscribed panel resets to None.
            CurrentAction = Actions.None;
        }

        /// <summary>
        /// Shared toggle-button handler. An Unchecked event returns to None, and any other event
        /// picks the mode tied to the sender's Name.
        /// </summary>
        private void exp_Expanded(object sender, RoutedEventArgs e)
        {
            if (e.RoutedEvent == ToggleButton.UncheckedEvent)
            {
                CurrentAction = Actions.None;
                return;
            }
            // A name not listed here leaves the mode unchanged; expCalibrationParam maps to
            // HorisontalMarker, not CalibrationParam.
            switch ((sender as ToggleButton).Name)
            {
                case "expRuleRegions":
                    CurrentAction = Actions.RuleRegion;
                    return;
                case "expCalibrationParam":
                    CurrentAction = Actions.HorisontalMarker;
                    return;
                case "expColorPicker":
                    CurrentAction = Actions.StaffColor;
                    return;
                case "cbRoi":
                    CurrentAction = Actions.ROI;
                    return;
            }
        }

        /// <summary>
        /// Sets the editing flags, the expander states, the list sources and the selections so that
        /// only the given mode's editing is active.
        /// </summary>
        public void ChangeLayoutFromAction(Actions action)
        {
            switch (action)
            {
                case Actions.ROI:
                    IsEditableMarker = false;
                    expCalibrationParam.IsChecked = false;
                    expRuleRegions.IsChecked = false;
                    if (!IsEditableRoi)
                        IsEditableRoi = true;
                    break;
                case Actions.RuleRegion:
                    if (ruleList.lbxRules.HasItems)
                        SelectedIndexRule = 0;
                    if (tripwireList.lbxTripwires.HasItems)
                        SelectedIndexTripwire = 0;
                    IsEditableMarker = false;
                    IsEditableRoi = false;
                    expCalibrationParam.IsChecked = false;
                    // Opens the rule expander only when it is closed, so an already open expander
                    // is not assigned again.
                    if (!expRuleRegions.IsChecked.Value)
                        expRuleRegions.IsChecked = true;
                    break;
                case Actions.Tripwire:
                    // Selects the first items just as RuleRegion does, but leaves every expander
                    // closed.
                    if (ruleList.lbxRules.HasItems)
                        SelectedIndexRule = 0;
                    if (tripwireList.lbxTripwires.HasItems)
                        SelectedIndexTripwire = 0;
                    IsEditableMarker = false;
                    IsEditableRoi = false;
                    expCalibrationParam.IsChecked = false;
                    expRuleRegions.IsChecked = false;
                    break;
                case Actions.StaffColor:
                    IsEditableRoi = false;
                    IsEditableMarker = false;
                    expCalibrationParam.IsChecked = false;
                    expRuleRegions.IsChecked = false;
                    break;

                // None clears both list sources and both selections (-1) and turns every editing
                // flag off.
                case Actions.None:
                    expCalibrationParam.IsChecked = false;
                    expRuleRegions.IsChecked = false;
                    TripwireSource = null;
                    RuleSource = null;
                    IsEditableMarker = false;
                    IsEditableRoi = false;
                    SelectedIndexTripwire = -1;
                    SelectedIndexRule = -1;
                    break;
                case Actions.HorisontalMarker:
                    expRuleRegions.IsChecked = false;
                    TripwireSource = null;
                    RuleSource = null;
                    IsEditableRoi = false;
                    SelectedIndexTripwire = -1;
                    SelectedIndexRule = -1;

                    if (!expCalibrationParam.IsChecked.Value)
                        expCalibrationParam.IsChecked = true;
                    // The expander has just been opened if it was closed, so the marker becomes
                    // editable whenever that expander ends up open.
                    IsEditableMarker = expCalibrationParam.IsChecked.Value;
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
