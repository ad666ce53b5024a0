/*
 * Presents a face-analytics preset with a raw detection threshold and a single gender slider
 * value. The detection threshold is parsed from its Property with the invariant culture and falls
 * back to 0 on failure. The slider value is derived from the male and female threshold properties
 * through GenderThresholdHelper, which maps config values onto a 0..1 scale and back.
 * GetMaleThreshold and GetFemaleThreshold turn the one slider value back into the two
 * config-ranged thresholds.
 */
using VeldaNia.Config;
using VAnalytics.CYVIVIA.VaConfig;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models
{
   public class FacePresetViewModel : PresetViewModel
   {
      public static readonly DependencyProperty DetectThresholdProperty = PropDpEx.Register("DetectThreshold");
      public static readonly DependencyProperty GenderThresholdProperty = PropDpEx.Register("GenderThreshold");

      /// <summary>
      /// Holds both gender properties and their ranges; it is set once in the constructor and is
      /// used by the getters and by the reset command.
      /// </summary>
      private GenderThresholdHelper _genderHelper;

      public ICommand ResetCommand { get; }

      public double GenderThreshold
      {
         get { return (double)GetValue(GenderThresholdProperty); }
         set { SetValue(GenderThresholdProperty, value); }
      }

      public double DetectThreshold
      {
         get { return (double)GetValue(DetectThresholdProperty); }
         set { SetValue(DetectThresholdProperty, value); }
      }

      public FacePresetViewModel(VaPresetModel preset, Property thresholdDetect, Property thresholdMale, Property thresholdFemale, IObservableCommand<PresetViewModel> selectProfileCommand, Ixnotro.Common.Models.PresetOrientations orient)
         : base(preset, selectProfileCommand, orient, true)
      {
         HasThresholdHuman = false;
         HasThresholdVehicle = false;
         HasThresholdBike = false;
         HasThresholdDetect = true;
         HasThresholdMale = true;
         HasThresholdFemale = true;

         _genderHelper = new GenderThresholdHelper(thresholdMale, thresholdFemale);

         double defDetect;
         double.TryParse(thresholdDetect.value.defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out defDetect);

         double val;
         double.TryParse(thresholdDetect.value.value, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
         DetectThreshold = val;

         // The slider starts at the male threshold's position within its 0.45..0.85 range; for
         // example, a stored 0.65 gives (0.65 - 0.45) * 2.5 = 0.5.
         GenderThreshold = _genderHelper.GetValue();

         ResetCommand = new SimpleCommand<object>(_ =>
         {
            DetectThreshold = defDetect;
            // Reset recomputes the slider from the male property's default string rather than from
            // a value captured at construction.
            GenderThreshold = _genderHelper.GetDefault();
         });
      }

      /// <summary>
      /// The slider is inverted before mapping, so a higher GenderThreshold gives a lower female
      /// threshold: 0.5 maps to 0.35 and 1.0 maps to 0.15.
      /// </summary>
      public double GetFemaleThreshold()
      {
         return _genderHelper.GetFemaleThreshold(GenderThreshold);
      }

      /// <summary>
      /// Maps the slider directly onto 0.45..0.85; for example, 0.5 gives 0.65 and 0 gives 0.45.
      /// </summary>
      public double GetMaleThreshold()
      {
         return _genderHelper.GetMaleThreshold(GenderThreshold);
      }
   }
}
