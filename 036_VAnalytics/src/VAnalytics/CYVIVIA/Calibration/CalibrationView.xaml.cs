/*
 * Hosts the calibration screen: a camera snapshot with a model overlay and a settings panel, tied
 * to an IVaModule held in the CYVIVIA property. The first size change of the image sets up the
 * shared CoordinateConverter and loads the module's model, scaled to screen size, into the
 * settings panel. CYVIVIA must therefore be set before the image is first laid out, and SetDefault
 * also needs that first size change. SaveSettings applies the panel's edits and writes the model
 * back to the module in ONVIF form. A grip lets the user drag the image width, and a refresh click
 * asks the host for a new snapshot.
 */
using VeldaNia.Controls;
using Loggers;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using VAnalytics.CYVIVIA.Adapters;
using VAnalytics.CYVIVIA.Model;
using VAnalytics.VaCommon.Tools;

namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// Логика взаимодействия для CalibrationView.xaml
    /// </summary>
    public partial class CalibrationView : UserControl
    {
        public static readonly DependencyProperty IsTopProfileProperty = DependencyProperty.Register(nameof(IsTopProfile), typeof(bool), typeof(CalibrationView));
        public static readonly DependencyProperty SnapshotProperty = DependencyProperty.Register(nameof(Snapshot), typeof(BitmapSource), typeof(CalibrationView), new PropertyMetadata(null));
        public static readonly DependencyProperty RefreshSnapshotCommandProperty = DependencyProperty.Register(nameof(RefreshSnapshotCommand), typeof(ICommand), typeof(CalibrationView));
        public static readonly DependencyProperty CYVIVIAProperty =
           DependencyProperty.Register(
               nameof(CYVIVIA),
               typeof(IVaModule),
               typeof(CalibrationView),
               new PropertyMetadata(
                   null,
                   (o, v) =>
                   {
                       // Runs on every change of CYVIVIA; a change to null leaves the panels as
                       // they were.
                       if (o is CalibrationView cv)
                       {
                           if (cv.CYVIVIA != null)
                           {
                               var ai = cv.CYVIVIA.GetAiEnabled();
                               // Panels are hidden only when a preset is active and AI is enabled;
                               // with no preset, or with AI off, they stay visible.
                               var selvis = cv.CYVIVIA.GetActivePresetType() == Ixnotro.Common.Models.PresetTypes.None ? Visibility.Visible : ai ? Visibility.Collapsed : Visibility.Visible;

                               // Each new module resets the expanders to the same state:
                               // calibration parameters closed and rule regions open.
                               cv.modelSettings.expCalibrationParam.IsChecked = false;
                               cv.modelSettings.expRuleRegions.IsChecked = true; // basic setting
                               cv.modelSettings.CalibrationHost.Visibility = selvis;
                               cv.modelLayer.MarkersPanel.Visibility = selvis;
                           }
                       }
                   }));

        public delegate void RequestImage();

        public event RequestImage OnRequestImage;
        private Point startPoint;

        public Image Image { get => image; set => image = value; }
        public bool IsTopProfile
        {
            get { return (bool)GetValue(IsTopProfileProperty); }
            set { SetValue(IsTopProfileProperty, value); }
        }

        public BitmapSource Snapshot
        {
            get { return (BitmapSource)GetValue(SnapshotProperty); }
            set { SetValue(SnapshotProperty, value); }
        }

        public ICommand RefreshSnapshotCommand
        {
            get { return (ICommand)GetValue(RefreshSnapshotCommandProperty); }
            set { SetValue(RefreshSnapshotCommandProperty, value); }
        }


        public IVaModule CYVIVIA
        {
            get { return (IVaModule)GetValue(CYVIVIAProperty); }
            set { SetValue(CYVIVIAProperty, value); }
        }
        public CalibrationView()
        {
            InitializeComponent();

            // A tripwire clicked on the overlay is found in the list by guid, with a linear scan,
            // and selected there; if no item matches, the list selection is left as it was.
            modelLayer.tripwireLayer.SelectedId += (object o, Guid e) =>
            {
                int index = 0;
                foreach (var item in modelSettings.tripwireList.lbxTripwires.Items)
                {
                    if ((item as Adapters.Tripwire).guid == e)
                    {
                        modelSettings.tripwireList.SelectedIndex = index;
                        return;
                    }

                    index++;
                }
            };

            // Order matters: the converter must exist before the model is scaled with its
            // ScreenSize, and the loading overlay is hidden only after the model is set.
            Image.SizeChanged += (s, e) =>
                             {
                                 modelSettings.Visibility = Visibility.Visible;
                                 if (modelSettings.CoordinateConverter == null)
                                 {
                                     // FrameSize is fixed from the first size only, for example
                                     // 640x360; a later resize to 800x450 changes only ScreenSize.
                                     modelSettings.CoordinateConverter = new CoordinateConverter(false);
                                     modelSettings.CoordinateConverter.FrameSize = new System.Drawing.Size((int)e.NewSize.Width, (int)e.NewSize.Height);
                                 }

                                 modelSettings.CoordinateConverter.ScreenSize = new System.Drawing.Size((int)e.NewSize.Width, (int)e.NewSize.Height);

                                 // The model is loaded from the module once, scaled to the current
                                 // screen size, so CYVIVIA must already be set by the first size
                                 // change.
                                 if (modelSettings.Model == null)
                                 {
                                     var model = CYVIVIA.GetModel().ToModel(modelSettings.CoordinateConverter.ScreenSize);
                                     modelSettings.Model = model;
                                 }

                                 loading.Visibility = Visibility.Collapsed;

                             };
        }

        private void refresh_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both the event and the command are optional; either, both or neither may be hooked
            // up.
            OnRequestImage?.Invoke();

            if (RefreshSnapshotCommand != null)
                RefreshSnapshotCommand.Execute(null);
        }


        private void resizeGrip_MouseDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            // Capturing the mouse keeps move events coming while the pointer is dragged outside
            // the grip.
            resizeGrip.CaptureMouse();
        }

        private void resizeGrip_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var pt = e.GetPosition(null);
                var step = pt - startPoint;
                // The change is added to the current width and accepted only strictly between 100
                // and 1000. For example, 500 with a 20 px drag gives 520, while 995 with a 10 px
                // drag gives 1005, which is rejected.
                var width = image.ActualWidth + step.X;
                if (width > 100 && width < 1000)
                    image.Width = width;
                // The start point moves on every event, even a rejected one, so each step adds
                // only the change since the last move.
                startPoint = pt;
            }

        }

        private void resizeGrip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            resizeGrip.ReleaseMouseCapture();
        }

        public void SetDefault()
        {
            // Needs CoordinateConverter, which exists only after the image's first size change.
            modelSettings.Model = new ModelOnvif(true).ToModel(modelSettings.CoordinateConverter.ScreenSize);
        }
        public void SaveSettings()
        {
            LoggerEx.Log("On save settings");

            // With no source there is nothing to save, so the module is not touched.
            if (modelSettings.Source == null)
                return;

            LoggerEx.LogDebug1("before apply");

            // Apply runs first so the panel's pending edits are in Model before it is converted
            // and sent.
            modelSettings.Apply();

            LoggerEx.LogDebug1("after apply");

            CYVIVIA.SetModel(modelSettings.Model.ToModelOnvif());

            LoggerEx.LogDebug1("reset hetmap - trackmap");
        }
    }
}
