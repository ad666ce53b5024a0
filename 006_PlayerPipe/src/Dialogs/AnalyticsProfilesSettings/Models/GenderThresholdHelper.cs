/*
 * Couples the male and female threshold helpers behind one slider value on a 0..1 scale. Reading
 * takes the male property's normalized position. Writing back derives the male threshold from the
 * slider and the female threshold from its complement.
 */
using VeldaNia.Config;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models
{
   internal class GenderThresholdHelper
   {
      private readonly MaleThresholdHelper _maleHelper;
      private readonly FemaleThresholdHelper _femaleHelper;

      public GenderThresholdHelper(Property maleThreshold, Property femaleThreshold)
      {
         _maleHelper = new MaleThresholdHelper(maleThreshold);
         _femaleHelper = new FemaleThresholdHelper(femaleThreshold);
      }

      internal double GetFemaleThreshold(double genderThreshold)
      {
         // Using the complement makes the two thresholds move in opposite directions; for example,
         // slider 0.25 gives 0.75 / 2.5 + 0.15 = 0.45.
         return _femaleHelper.GetThreshold(1.0 - genderThreshold);
      }

      internal double GetMaleThreshold(double genderThreshold)
      {
         return _maleHelper.GetThreshold(genderThreshold);
      }

      internal double GetDefault()
      {
         var male = _maleHelper.GetDefault();
         var female = _femaleHelper.GetDefault();

         return Combine(male, female);
      }

      internal double GetValue()
      {
         var male = _maleHelper.GetValue();
         var female = _femaleHelper.GetValue();

         return Combine(male, female);
      }

      private double Combine(double male, double female)
      {
         return male;
      }
   }
}
