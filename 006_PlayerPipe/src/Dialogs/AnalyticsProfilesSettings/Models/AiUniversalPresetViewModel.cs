/*
 * Presents a universal AI preset with three editable detection thresholds, for vehicles, humans
 * and bikes, as bindable dependency properties. The constructor reads each threshold's current and
 * default strings from its config Property and parses them with the invariant culture. It seeds
 * the properties from the current values and keeps the defaults in the reset command's closure.
 * Passing true to the base marks the preset as AI, which puts it first in the sort order.
 */
using VeldaNia.Config;
using ValvoNia.Interfaces;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;
using VAnalytics.CYVIVIA.VaConfig;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models
{
   public class AiUniversalPresetViewModel : PresetViewModel
   {
      public static readonly DependencyProperty DetectThresholdVehicleProperty = PropDpEx.Register("DetectThresholdVehicle");
      public static readonly DependencyProperty DetectThresholdHumanProperty = PropDpEx.Register("DetectThresholdHuman");
      public static readonly DependencyProperty DetectThresholdBikeProperty = PropDpEx.Register("DetectThresholdBike");
      public ICommand ResetCommand { get; }

      public double DetectThresholdHuman
      {
         get { return (double)GetValue(DetectThresholdHumanProperty); }
         set { SetValue(DetectThresholdHumanProperty, value); }
      }

      public double DetectThresholdVehicle
      {
         get { return (double)GetValue(DetectThresholdVehicleProperty); }
         set { SetValue(DetectThresholdVehicleProperty, value); }
      }

      public double DetectThresholdBike
      {
         get { return (double)GetValue(DetectThresholdBikeProperty); }
         set { SetValue(DetectThresholdBikeProperty, value); }
      }

      public AiUniversalPresetViewModel(VaPresetModel preset, Property thresholdVehicle, Property thresholdHuman, Property thresholdBike, IObservableCommand<PresetViewModel> selectProfileCommand, Ixnotro.Common.Models.PresetOrientations orient)
         : base(preset, selectProfileCommand, orient, true)
      {
         HasThresholdHuman = true;
         HasThresholdVehicle = true;
         HasThresholdBike = true;

         // The defaults are parsed once, here; ResetCommand reuses these captured numbers and does
         // not read the Property strings again.
         double defHuman;
         double defVehicle;
         double defBike;
         // The invariant culture makes "0.5" parse the same under any machine locale. If parsing
         // fails, TryParse sets the out value to 0, so a missing or malformed default resets that
         // threshold to 0.
         double.TryParse(thresholdHuman.value.defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out defHuman);
         double.TryParse(thresholdVehicle.value.defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out defVehicle);
         double.TryParse(thresholdBike.value.defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out defBike);


         // One scratch variable serves all three current values. Each TryParse overwrites it and
         // writes 0 on failure, so a bad string never inherits the previous threshold.
         double val;
         double.TryParse(thresholdHuman.value.value, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
         DetectThresholdHuman = val;
         double.TryParse(thresholdVehicle.value.value, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
         DetectThresholdVehicle = val;
         double.TryParse(thresholdBike.value.value, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
         DetectThresholdBike = val;

         // The command only writes the three captured defaults back to the properties. The values
         // stay in raw config units and are not mapped to another range.
         ResetCommand = new SimpleCommand<object>(_ =>
         {
            DetectThresholdHuman = defHuman;
            DetectThresholdVehicle = defVehicle;
            DetectThresholdBike = defBike;
         });
      }
   }
}
