/*
 * Represents a preset that edits no thresholds: every HasThreshold flag keeps its false default,
 * and the sort key uses the A or B group.
 */
using VeldaNia.Config;
using VAnalytics.CYVIVIA.VaConfig;
using UtilsWpf;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models
{
   public class NoSettingsPresetViewModel : PresetViewModel
   {
      public NoSettingsPresetViewModel(VaPresetModel preset, IObservableCommand<PresetViewModel> selectProfileCommand, Ixnotro.Common.Models.PresetOrientations orient)
         : base(preset, selectProfileCommand, orient)
      {
      }
   }
}
