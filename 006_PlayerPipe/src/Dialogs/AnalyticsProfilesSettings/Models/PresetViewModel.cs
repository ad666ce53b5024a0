/*
 * Serves as the base view model for one analytics preset entry in a list. It copies display data
 * from the VaPresetModel and derives a sort key from the name and the AI flag. Selected and Active
 * are dependency properties that take the preset's Default flag after a short delay. Subclasses
 * set the HasThreshold flags to choose which threshold editors apply; the base never sets them, so
 * they stay false.
 */
using VeldaNia.Config;
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Windows;
using UtilsWpf;
using VAnalytics.CYVIVIA.VaConfig;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models
{
   public class PresetViewModel : DependencyObject
   {
      public static readonly DependencyProperty ActiveProperty = PropDpEx.Register("Active");
      public bool HasThresholdMale { get; protected set; }
      public bool HasThresholdFemale { get; protected set; }
      public bool HasThresholdHuman { get; protected set; }
      public bool HasThresholdVehicle { get; protected set; }
      public bool HasThresholdBike { get; protected set; }
      public bool HasThresholdDetect { get; protected set; }
      public static readonly DependencyProperty SelectedProperty = PropDpEx.Register("Selected");

      public bool Selected
      {
         get { return (bool)GetValue(SelectedProperty); }
         set { SetValue(SelectedProperty, value); }
      }

      public bool Active
      {
         get { return (bool)GetValue(ActiveProperty); }
         set { SetValue(ActiveProperty, value); }
      }

      public IObservableCommand<PresetViewModel> SelectProfileCommand { get; }
      public string Sorting { get; }
      public string Name { get; }
      public string FileName { get; }
      public bool External { get; }
      public VaPresetModel Model { get; }
      public bool IsTop { get; }
      public bool IsTitled { get; }

      public PresetViewModel(VaPresetModel preset, IObservableCommand<PresetViewModel> selectProfileCommand, Ixnotro.Common.Models.PresetOrientations orient, bool isAi = false)
      {
         SelectProfileCommand = selectProfileCommand;
         Model = preset;
         // Falls back to the raw Name when the preset has no translated name.
         Name = preset.Preset.TranslatedName ?? preset.Name;
         FileName = preset.Filename;
         External = preset.External;
         IsTitled = orient == Ixnotro.Common.Models.PresetOrientations.Tiled;
         IsTop = orient == Ixnotro.Common.Models.PresetOrientations.Overhead;

         // The assignment is posted to the SynchronizationContext that is current at construction
         // and runs 100 ms later. Both flags are therefore set on the constructing thread's
         // context after the constructor returns, so the constructor must run where such a context
         // exists, such as the UI thread.
         new SynchronizationContextScheduler(SynchronizationContext.Current).Schedule(TimeSpan.FromMilliseconds(100), () =>
         {
            Selected = preset.Default;
            Active = preset.Default;
         });

         var name = preset.Name;
         // The first character picks a group: '!' for AI presets, 'A' for names starting with T or
         // O, and 'B' for the rest. In ordinal order '!' sorts before both letters. An empty name
         // makes First throw.
         var nt = isAi ? '!' : (name.First() == 'T' || name.First() == 'O' ? 'A' : 'B');
         // The length is zero-padded to four digits so that, within a group, shorter names sort
         // first; for example, a non-AI preset named Tracker gives A0007Tracker.
         Sorting = $"{nt}{name.Length.ToString("D4")}{name}";
      }

      /// <summary>
      /// Changes only Selected; Active keeps its last value.
      /// </summary>
      public void Select(bool selected)
      {
         Selected = selected;
      }
   }
}
