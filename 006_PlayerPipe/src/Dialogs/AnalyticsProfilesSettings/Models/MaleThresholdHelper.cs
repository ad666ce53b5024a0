/*
 * Binds a threshold property to the 0.45..0.85 config range, so its scale factor is 2.5.
 */
using VeldaNia.Config;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models
{
   internal class MaleThresholdHelper : ThresholdHelper
   {
      public const double Min = 0.45;
      public const double Max = 0.85;

      public MaleThresholdHelper(Property property) : base(property, Min, Max)
      {
      }
   }
}
