/*
 * Binds a threshold property to the 0.15..0.55 config range, so its scale factor is 2.5.
 */
using VeldaNia.Config;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models
{
   internal class FemaleThresholdHelper : ThresholdHelper
   {
      private const double Min = 0.15;
      private const double Max = 0.55;

      public FemaleThresholdHelper(Property property) : base(property, Min, Max)
      {
      }
   }
}
