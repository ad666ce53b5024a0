/*
 * Backs a preset that has one human detection threshold: the constructor parses the current and
 * default values from the given property, shows the current one through a bindable dependency
 * property, and keeps the default for a reset command.
 */
using VeldaNia.Config;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Ixnotro.Common.Models;
using UtilsWpf;
using VAnalytics.CYVIVIA.VaConfig;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models
{
	public class AiOverheadPresetViewModel : PresetViewModel
	{
		public static readonly DependencyProperty DetectThresholdHumanProperty =
			PropDpEx.Register(path: $"{nameof(DetectThresholdHuman)}");
		
		public ICommand ResetCommand { get; }

		public double DetectThresholdHuman
		{
			get => (double)GetValue(dp: DetectThresholdHumanProperty);

			set => SetValue(dp: DetectThresholdHumanProperty, value: value);
		}

		public AiOverheadPresetViewModel(
			VaPresetModel preset,
			Property thresholdHuman,
			IObservableCommand<PresetViewModel> selectProfileCommand,
			PresetOrientations orient)
			: base(
				preset: preset,
				selectProfileCommand: selectProfileCommand,
				orient: orient,
				isAi: true)
		{
			HasThresholdHuman = true;
			HasThresholdVehicle = false;
			HasThresholdBike = false;

			// Both strings are parsed as floats in invariant culture; a string that fails to parse
			// leaves 0, so the shown threshold or its reset value becomes 0.
			double.TryParse(
				s: thresholdHuman.value.defaultValue,
				style: NumberStyles.Float,
				provider: CultureInfo.InvariantCulture,
				result: out double defHuman);

			double.TryParse(
				s: thresholdHuman.value.value,
				style: NumberStyles.Float,
				provider: CultureInfo.InvariantCulture,
				result: out double thresHuman);
			DetectThresholdHuman = thresHuman;
			
			ResetCommand = new SimpleCommand<object>(
				execute: _ =>
				{
					// Restores the default captured at construction; later changes to the source
					// property are not reread.
					DetectThresholdHuman = defHuman;
				});
		}
	}
}
