/*
 * Drives the analytics profiles dialog. Start joins the module's preset list with the latest
 * configuration, rebuilds Profiles on the captured synchronization context each time either
 * changes, and keeps one view model marked selected through SelectProfileCommand. Each preset
 * becomes a view model chosen by its preset type, with its detection thresholds read from the
 * configuration. The dialog's commands are merged into one Result stream, and Apply turns Profiles
 * back into preset models through GetPresets, which marks the selected profile as default and
 * writes its thresholds into its preset.
 */
using Ixnotro.Common.Configs;
using Loggers;
using Player.Pipe.Dialogs.AnalyticsProfilesSettings.Models;
using Player.Results;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using VAnalytics.Config;
using VAnalytics.CYVIVIA;
using VAnalytics.CYVIVIA.VaConfig;
using Result = Player.Results.AnalyticsProfilesSettingsViewModel.Result;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.ViewModels
{
	internal class AnalyticsProfilesSettingsViewModel :
		DependencyObject
	{
		public static readonly DependencyProperty ActiveProfileProperty =
			PropDpEx.Register(path: $"{nameof(ActiveProfile)}");

		public static readonly DependencyProperty AnalyticsDisabledProperty =
			PropDpEx.Register(path: $"{nameof(AnalyticsDisabled)}");

		public static readonly DependencyProperty AiSupportedProperty =
			PropDpEx.Register(path: $"{nameof(AiSupported)}");

		private string _chanId;

		private VAnalyticsConfigManager _confManager;

		private void Match(
			VaPresetModel[] done,
			Unit cancel,
			Unit add)
		{
		}

		public PresetViewModel ActiveProfile
		{
			get => (PresetViewModel)GetValue(dp: ActiveProfileProperty);

			set => SetValue(dp: ActiveProfileProperty, value: value);
		}

		public bool AnalyticsDisabled
		{
			get => (bool)GetValue(dp: AnalyticsDisabledProperty);

			set => SetValue(dp: AnalyticsDisabledProperty, value: value);
		}

		public bool AiSupported
		{
			get => (bool)GetValue(dp: AiSupportedProperty);

			set => SetValue(dp: AiSupportedProperty, value: value);
		}

		public ObservableRangeCollection<PresetViewModel> Profiles { get; set; }

		public IObservableCommand<object> CancelCommand { get; }

		public IObservableCommand<object> ApplyCommand { get; }

		public IObservableCommand<object> AddCommand { get; }

		public IObservableCommand<PresetViewModel> SelectProfileCommand { get;  }

		public IObservableCommand<bool> DisableCommand { get;  }

		public AnalyticsProfilesSettingsViewModel(
			string chanId, VAnalyticsConfigManager confMngr)
		{
			// Overwritten in Start from the module; the value decides whether face and AI presets
			// are listed.
			AiSupported = true;
			_chanId = chanId;
			_confManager = confMngr;
			Profiles = new ObservableRangeCollection<PresetViewModel>();
			CancelCommand = new SubjectCommand<object>();
			ApplyCommand = new SubjectCommand<object>();
			AddCommand = new SubjectCommand<object>();
			SelectProfileCommand = new SubjectCommand<PresetViewModel>();
			DisableCommand = new SubjectCommand<bool>();
		}

		public IObservable<Result> Start(
			IVaModule ivaModule)
		{
			var composite = new CompositeTrack();
			AiSupported = ivaModule.GetAiSupported();

			// CombineLatest emits only after both the preset list and the configuration have
			// produced a value, then again whenever either changes, and each emission rebuilds the
			// whole list. SynchronizationContext.Current is captured when Start runs, so Start
			// should be called on the UI thread for Profiles and the dependency properties to be
			// updated there.
			var nb0 = ivaModule
				.ObservePresetsCollection
				.CombineLatest(
					_confManager.ObserveConfig.Select(i => i.Current),
					(presets, conf) => new
					{
						presets = presets,
						conf = conf,
					})
				.ObserveOnSafe(SynchronizationContext.Current)
				.DoSafe(
					action: (it) =>
					{
						// Logs one line per preset with its name, file name and external flag,
						// framed by newlines.
						string.Concat(
							Environment.NewLine,
							string.Join(Environment.NewLine,
								it.presets.Select(
									p => $"name: {p.Name} filename: {p.Filename} external: {p.External}")),
							Environment.NewLine)
							.Log("");
						// Cleared before refilling, so presets dropped by the module disappear and
						// none are listed twice.
						Profiles.Clear();
						// Face, AI and AI people presets are kept only while AiSupported is true;
						// every other type is kept, and the result is sorted by Order.
						VaPresetModel[] _ = it.presets
							.Where(
								i =>
								{
									switch (ivaModule.GetPresetType(i
										.Preset))
									{
										case Ixnotro.Common.Models.
											PresetTypes.FacePreset:
										case Ixnotro.Common.Models.PresetTypes
											.AiPreset:
										case Ixnotro.Common.Models.PresetTypes
											.AiPeoplePreset:
											{
												return AiSupported;
											}
									}

									return true;
								})
							.OrderBy(i =>
								i.Order)
							.ToArray();
						Profiles.AddRange(
							_.Select(
								i =>
								{
									PresetViewModel presetVm;
									var orient = ivaModule.GetPresetOrientation(
										i.Preset);
									// Each type reads its thresholds from the combined
									// configuration under its own keys; for example
									// detectThreshold0 is read as the human threshold for face and
									// AI people presets but into thresholdFish for AI presets.
									switch (ivaModule.GetPresetType(i.Preset))
									{
										case Ixnotro.Common.Models.PresetTypes
											.FacePreset:
											{
												var thresholdHuman = ivaModule
													.GetPresetValue(i.Preset,
														"SynetDetector.detectThreshold0",
														it.conf);
												var thresholdMale = ivaModule
													.GetPresetValue(
														i.Preset,
														"SynetClassifier.detectThresholdMale",
														it.conf);
												var thresholdFemale = ivaModule
													.GetPresetValue(
														i.Preset,
														"SynetClassifier.detectThresholdFemale",
														it.conf);
												presetVm =
													new FacePresetViewModel(
														preset: i,
														thresholdDetect:
														thresholdHuman,
														thresholdMale:
														thresholdMale,
														thresholdFemale:
														thresholdFemale,
														selectProfileCommand:
														SelectProfileCommand,
														orient: orient);
											}
											break;
										case Ixnotro.Common.Models.PresetTypes
											.AiPreset:
											{
												var thresholdHuman = ivaModule
													.GetPresetValue(i.Preset,
														"SynetDetector.detectThreshold1",
														it.conf);
												var thresholdFish = ivaModule
													.GetPresetValue(i.Preset,
														"SynetDetector.detectThreshold0",
														it.conf);
												var thresholdVehicle = ivaModule
													.GetPresetValue(i.Preset,
														"SynetDetector.detectThreshold2",
														it.conf);

												presetVm = new
													AiUniversalPresetViewModel(
														i, thresholdFish,
														thresholdHuman,
														thresholdVehicle,
														SelectProfileCommand,
														orient: orient);
											}
											break;
										case Ixnotro.Common.Models.PresetTypes
											.AiPeoplePreset:
											{
												var thresholdHuman = ivaModule
													.GetPresetValue(i.Preset,
														"SynetDetector.detectThreshold0",
														it.conf);
												presetVm =
													new AiOverheadPresetViewModel(
														preset: i,
														thresholdHuman:
														thresholdHuman,
														selectProfileCommand:
														SelectProfileCommand,
														orient: orient);
											}
											break;
										// Presets of any other type get a view model with no
										// threshold values.
										default:
											presetVm =
												new NoSettingsPresetViewModel(
													preset: i,
													selectProfileCommand:
													SelectProfileCommand,
													orient: orient);
											break;
									}

									// Carries the selection across rebuilds: a new view model
									// whose name matches the current active profile replaces it.
									// With no active profile the comparison is against an empty
									// string, so only a preset with an empty name would be picked.
									if (i.Name ==
										(ActiveProfile?.Name ?? ""))
									{
										ActiveProfile = presetVm;
									}

									return presetVm;
								},
								OnError: (e) =>
								{
									e.Log();
								}));
						// Re-sends the active profile so the handler below marks it selected among
						// the freshly built view models; if no name matched, ActiveProfile is left
						// unchanged.
						SelectProfileCommand?
							.Execute(parameter: ActiveProfile);
					},
					OnError: (e) =>
					{
						e.Log();
					});

			// Deselects every profile, then selects the sent one, so a null parameter leaves all
			// profiles deselected; this handler does not assign ActiveProfile.
			var nb1 = SelectProfileCommand.DoSafe(
				action: (p) =>
				{
					Profiles.ForEach(
						pr => pr.Select(selected: false),
						(e) =>
						{
							e.Log();
						});
					p?.Select(selected: true);
				},
				OnError: (e) =>
				{
					e.Log();
				});

			// Disable, selection and preset-update events map to Result.SkipReturn, while Add,
			// Cancel and Apply map to ReturnWithAdd, ReturnWithCancel and ReturnWithDone; nb0 and
			// nb1 are merged in so their side effects are part of the returned stream.
			return Result.Merge(
				DisableCommand.Select(
					i =>
					{
						// Only stores the flag for binding; no preset is changed here.
						AnalyticsDisabled = i;
						return Result.SkipReturn();
					}),
				nb1.Select(
					_ => Result.SkipReturn()),
				nb0.Select(_ =>
					Result.SkipReturn()),
				AddCommand.Select(_ =>
					Result.ReturnWithAdd(
						Unit.Default)),
				CancelCommand.Select(p =>
					Result.ReturnWithCancel(default)),
				ApplyCommand.Select(_ =>
				{
					// GetPresets runs at the moment Apply fires, so it reflects the thresholds and
					// selection set by then.
					return Result.ReturnWithDone(
						GetPresets(
							ivaModule: ivaModule));
				}));
		}

		/// <summary>
		/// Turns each profile back into its preset model, in the order of Profiles, setting
		/// Preset.Default to the profile's Selected flag and writing thresholds for the selected
		/// one.
		/// </summary>
		private VaPresetModel[] GetPresets(IVaModule ivaModule)
		{
			return Profiles
				.Select(
					it =>
					{
						VaPresetModel newPreset =
							it.Model;

						// Every profile's Default is rewritten, so a profile that is not selected
						// has it cleared.
						newPreset.Preset.Default =
							it.Selected;

						// Thresholds are written only for the selected profile and only for the AI
						// universal, AI overhead and face view model types; each value is
						// formatted with three decimals in invariant culture, so 0.5 becomes
						// "0.500" and 0.12345 becomes "0.123".
						if (it.Selected && it is
							AiUniversalPresetViewModel
								universalVm)
						{
							ivaModule.SetPresetValue(
								newPreset
									.Preset,
								new[]
								{
									new
									PresetValueModel(
										name:
										"SynetDetector.detectThreshold1",
										value:
										universalVm
											.DetectThresholdHuman.
											ToString("F3",
												CultureInfo
													.InvariantCulture)),
									new
									PresetValueModel(
										name:
										"SynetDetector.detectThreshold2",
										value:
										universalVm.DetectThresholdBike
											.ToString("F3",
												CultureInfo
													.InvariantCulture)),
									new
									PresetValueModel(
										name:
										"SynetDetector.detectThreshold0",
										value:
										universalVm
											.DetectThresholdVehicle.
											ToString("F3",
												CultureInfo
													.InvariantCulture))
								});
						}
						else if (it.Selected && it is
									 AiOverheadPresetViewModel
										 overheadVm)
						{
							// Only detectThreshold0 is written for this type, the same key it was
							// read from.
							ivaModule.SetPresetValue(
								newPreset
									.Preset,
								new[]
								{
									new
									PresetValueModel(
										name:
										"SynetDetector.detectThreshold0",
										value:
										overheadVm
											.DetectThresholdHuman.
											ToString("F3",
												CultureInfo
													.InvariantCulture)),
								});
						}
						else if (it.Selected && it is
									 FacePresetViewModel
										 faceVm)
						{
							// Writes the detector threshold and both classifier thresholds, the
							// same three keys the face view model was built from.
							ivaModule.SetPresetValue(
								newPreset
									.Preset,
								new[]
								{
									new
									PresetValueModel(
										name:
										"SynetDetector.detectThreshold0",
										value:
										faceVm
											.DetectThreshold.
											ToString("F3",
												CultureInfo
													.InvariantCulture)),
									new
									PresetValueModel(
										"SynetClassifier.detectThresholdMale",
										faceVm
											.GetMaleThreshold().
											ToString("F3",
												CultureInfo
													.InvariantCulture)),
									new
									PresetValueModel(
										"SynetClassifier.detectThresholdFemale",
										faceVm
											.GetFemaleThreshold().
											ToString("F3",
												CultureInfo
													.InvariantCulture))
								});
						}

						// A profile of any other type, or one not selected, is returned with only
						// Default changed.
						return newPreset;
					},
					OnError: (e) =>
					{
						e.Log();
					})
				.ToArray();
		}
	}
}
