/*
 * Converts a threshold Property between its config range [min, max] and a 0..1 scale, linearly in
 * both directions. GetDefault and GetValue parse the stored strings with the invariant culture and
 * normalize them. GetThreshold maps a 0..1 value back to config units.
 */
using VeldaNia.Config;
using System.Globalization;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models
{
   internal abstract class ThresholdHelper
   {
      private readonly Property _property;
      private readonly double _min;
      private readonly double _k;

      protected ThresholdHelper(Property property, double min, double max)
      {
         _property = property;
         _min = min;
         // Holds the scale factor of the linear map, so max must differ from min; for the range
         // 0.45..0.85 it is 2.5.
         _k = 1.0 / (max - min);
      }

      public double GetDefault()
      {
         double val;
         double.TryParse(_property.value.defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
         return (val - _min) * _k;
      }

      public double GetValue()
      {
         double val;
         double.TryParse(_property.value.value, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
         // An unparsable string becomes 0, which normalizes below zero; with min 0.45 and factor
         // 2.5 it gives -1.125.
         return (val - _min) * _k;
      }

      /// <summary>
      /// Inverts the normalization; for example, 0.5 with min 0.45 and factor 2.5 gives 0.65.
      /// </summary>
      public double GetThreshold(double val)
      {
         return val / _k + _min;
      }
   }
}
