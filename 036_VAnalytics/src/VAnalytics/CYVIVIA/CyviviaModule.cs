/*
 * Wraps one channel's CyviviaWorkflow. It feeds the workflow frames, a persisted model and the
 * active preset's configuration, and passes its metadata, heatmap, histograms and track map
 * outward. Construction order matters: Config is set before the workflow exists, then the config
 * manager is created, then the workflow, then a subscription that pushes preset configs into the
 * workflow whenever the active preset or the per-channel config changes. The model is read from an
 * encrypted file in AnalyticsDir, and when that file is absent a default model is written there
 * through the Model setter. Preset text comes either from embedded resources or from encrypted
 * files in presetsDir, with stored per-preset values merged over it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Resources;

using VeldaNia.Config;

using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;

using Loggers;

using Player.Interfaces;

using UtilsCommon;
using UtilsDisposables;
using VAnalytics.Config;
using VAnalytics.CYVIVIA.Flow;
using VAnalytics.CYVIVIA.VaConfig;
using VAnalytics.CYVIVIA.Model;
using VAnalytics.Types;

using VAConfig = VAnalytics.CYVIVIA.VaConfig;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;

namespace VAnalytics.CYVIVIA
{
	public class CyviviaModule : IDisposable
	{
		#region Fields
		private CyviviaWorkflow _workflow;
		/// <summary>
		/// File name of the stored model inside Config.AnalyticsDir.
		/// </summary>
		private const string _modelName = "model.data";

		private VAnalytics.CYVIVIA.VaConfig.VaConfig _config;

		private readonly CompositeTrack _disposables = new CompositeTrack();
		const int HEATMAP_WIDTH = 320;
		#endregion Fields		
		
		/// <summary>
		/// Supplies per-channel config changes and stores preset value overrides; it is owned by
		/// _disposables.
		/// </summary>
		private readonly VAnalyticsConfigManager _confManager;

		#region Properties
		public IObservable<VAMetadata> ObserveMetadata { get; }

		public VAConfig.VaConfig Config
		{
			get => _config;
			set
			{
				_config = value;
				// Null-conditional because the constructor assigns Config before _workflow exists.
				_workflow?.SetVaConfig(Config);
			}
		}
		public ModelOnvif Model
		{
			get
			{
				var modelFile = Path.Combine(Config.AnalyticsDir, _modelName);

				// A missing file yields a default model that is saved through the setter, which
				// pushes it into the workflow and writes the file, so the next read loads from
				// disk.
				if (!File.Exists(modelFile))
				{
					var model = new ModelOnvif(true);
					Model = model;
					return model;
				}

				try
				{
					// The stored text is passed through FastEncryptDecrypt with the same key the
					// setter uses when writing.
					var configAsStr = EncriptUtils.FastEncryptDecrypt(File.ReadAllText(modelFile), "lorvetia_model");
					return ModelOnvif.LoadFromString(configAsStr);
				}
				catch (Exception e)
				{
					// An unreadable or unparsable file falls back to a default model without
					// overwriting the file.
					e.Log("Model load fail");
					return new ModelOnvif(true);
				}
			}
			set
			{
				try
				{
					var model_str = value.ToString();
					// Pushed to the workflow before writing, so a failed write still leaves the
					// workflow using the new model; exceptions from either step are logged, not
					// thrown.
					_workflow.SetModelAsString(model_str);

					var configAsStr = EncriptUtils.FastEncryptDecrypt(model_str, "lorvetia_model");
					File.WriteAllText(Path.Combine(Config.AnalyticsDir, _modelName), configAsStr);
				}
				catch (Exception e)
				{
					e.Log("Save model fail");
				}
			}
		}
		#endregion


		#region Constructor
		public CyviviaModule(VAConfig.VaConfig config, string chanId)
		{
			Config = config;

			try
			{
				_confManager = _disposables.AddNew(new VAnalyticsConfigManager(chanId));				
			}catch(Exception e)
			{
				e.Log();
				// Rethrows after logging, so a failed config manager aborts construction.
				throw e;
			}

			_workflow = new CyviviaWorkflow(Config, chanId);			
			ObserveMetadata = _workflow.ObserveMetadata;

			// Pairs each active preset with the one before it (a null is prepended for the first)
			// and keeps only changes; e.g. emissions A, A, B give pairs (null,A), (A,A), (A,B) and
			// pass on A then B.
			var presetCh = Config.ObserveActivePreset.
								Zip(Config.ObserveActivePreset.StartWith(new VaPresetModel[1]), (c, p) => new ConfigsPair<VaPresetModel>(p, c)).
								Where(i => i.Current != i.Previous).
								Select(i => i.Current);

			// CombineLatest waits until both a changed config and a non-null preset have arrived,
			// then calls OnPresetChanged on every later change of either, paired with the latest
			// value of the other.
			_confManager.ObserveConfig.Where(i => i.Current != i.Previous).
										Select(i => i.Current).
										DoSafe(_ => "_confManager.ObserveConfig.Select(i => i.Current)".Log(),
												e => e.Log()).
										CombineLatest(presetCh.Where(i => i != null), (conf, pres) => new { conf, pres }).
										Subscribe(it =>
										{
											"On Preset changed".Log();
											OnPresetChanged(it.pres, it.conf);
										},
										e => e.Log(),
										_disposables);

			try
			{
				// Reading Model here may create and save a default model, which already pushes it
				// to the workflow; it is then set once more.
				_workflow.SetModelAsString(Model.ToString());
			}
			catch (Exception e)
			{
				e.Log("Couldn't set model!");
			}

			if (!Directory.Exists(Config.presetsDir)) Directory.CreateDirectory(Config.presetsDir);
		}

		public void ResetTrackMap()
		{
			_workflow.ResetTrackMap();
		}

		public BitmapSource GetTrackMap()
		{
			return _workflow.GetTrackMap();
		}

		public bool GetAiSupported() { return _workflow.GetAiSupported(); }
		public bool GetAiEnabled() { return _workflow.GetAiEnabled(); }

		public PresetTypes GetPresetType(VAConfig.VaPreset preset)
		{
			// No merged overrides are passed, so the type reflects the preset as stored.
			var config = GetPresetConfig(preset, null);
			if (config == null) return PresetTypes.None;

			var workflowGroup = config.GetGroup("Workflow");
			if (workflowGroup == null) return PresetTypes.None;

			var synetGroup = config.GetGroup("SynetDetector");
			if (synetGroup == null) return PresetTypes.None;

			var workingMode = workflowGroup.Properties.FirstOrDefault(i => i.name == "Workflow.workingMode");
			var detectorType = workflowGroup.Properties.FirstOrDefault(i => i.name == "Workflow.detectorType");

			var modelType = synetGroup.Properties.FirstOrDefault(i => i.name == "SynetDetector.modelType");

			try
			{
				// Only the combination workingMode 3 and detectorType 4 is classified: modelType
				// 0, 2 and 1 map to Vehicle, Body and Person, and any other value gives None.
				if (workingMode?.value.value == "3" && detectorType?.value.value == "4" && modelType?.value.value == "0") return PresetTypes.Vehicle;
				if (workingMode?.value.value == "3" && detectorType?.value.value == "4" && modelType?.value.value == "2") return PresetTypes.Body;
				if (workingMode?.value.value == "3" && detectorType?.value.value == "4" && modelType?.value.value == "1") return PresetTypes.Person;
			}
			catch (Exception e)
			{
				e.Log();
			}

			return PresetTypes.None;
		}

		

		public void SetPresetValue(VAConfig.VaPreset preset, PresetValueModel[] values)
		{			
			_confManager.SetValues(preset.Name, values);						
		}

		/// <summary>
		/// Looks up a property by exact name among the preset's Properties after merging conf
		/// overrides; returns null if the preset or its text is missing or no property matches.
		/// </summary>
		public Property GetPresetValue(VAConfig.VaPreset preset, string name, VAnalyticsConfigModel conf)
		{
			$"{Environment.NewLine}____________________________________________________________________________________________".Log();

			$"{Environment.NewLine}Preset name={name} preset==null ? {preset==null}    conf==null?{conf==null}".Log();
			var config = GetPresetConfig(preset, conf);
			if (config == null) return null;

			return config.Properties.FirstOrDefault(i => name == i?.name);
		}

		void OnPresetChanged(VAConfig.VaPresetModel preset, VAnalyticsConfigModel conf)
		{
			var ok = false;
			// A null preset clears the workflow config with an empty string.
			if (preset == null)
			{
				"Preset empty".Log();
				ok = _workflow.SetConfigAsString("");
			}
			else
			{
				try
				{
					$"On Preset Change. pres={preset.Filename}".Log();
					var config = GetPresetConfig(preset.Preset, conf);					
					ok = _workflow.SetConfigAsString($"{config}" ?? "");
				}
				catch (Exception e)
				{
					e.Log("Preset load fail");
					ok = false;
				}
			}

			// Any failure, including a config the workflow rejects, falls back to activating the
			// preset marked Default.
			if (!ok) Config.ActivatePreset(Config.Presets.First(p => p.Default)?.Name);
		}

		VeldaNia.Config.Config GetPresetConfig(VAConfig.VaPreset preset, VAnalyticsConfigModel conf)
		{
			if (preset == null) return null;

			// Override values come from the MergeModules entry whose Name equals the preset name;
			// a null conf or no match means no overrides.
			var pVals = conf?.MergeModules?.FirstOrDefault(i => i.Name == preset.Name)?.Values;

			string presetStr;
			var values = pVals;

			if (!preset.External)
			{
				// Built-in presets are read from the assembly's embedded resource set, keyed by
				// preset.Filename.
				var res = new ResourceManager("Garlebex.Properties.Presets", GetType().Assembly);
				presetStr = res.GetString(preset.Filename);
			}
			else
			{
				// External presets are read from presetsDir and passed through FastEncryptDecrypt
				// with a key different from the model's.
				presetStr = EncriptUtils.FastEncryptDecrypt(File.ReadAllText(Path.Combine(Config.presetsDir, preset.Filename)), "lorvetia_config");
			}


			// A missing resource or blank file text gives null instead of a parse error.
			if (string.IsNullOrWhiteSpace(presetStr)) return null;

			var presetConfig = VeldaNia.Config.Config.LoadFromString(presetStr);

			if (values != null)
			{
				// Joins preset properties to override values by property name, and only names
				// present on both sides get their value overwritten; errors are logged.
				presetConfig.Properties.UpdateJoin(values, p => p.name, p => p.Name).Common.
							ForEach(i =>
							{
								i.Item1.value.value = i.Item2.Value;
							}, e => e.Log());
			}

			return presetConfig;

		}
		#endregion Constructor

		#region Methods
		public void NextFrame(IFrame frame, out IFrame output, Garlebex.VaCommon.ConvertData cdat)
		{
			_workflow.NewFrame(frame, out output, cdat);
		}

		public IDictionary<Guid, Tuple<int[], double[]>> GetHistograms()
		{
			return _workflow.GetHistograms();
		}

		public void SetHeatmapConf(int xCell, int yCell)
		{
			_workflow.SetHeatmapConf(xCell, yCell);
		}

		public HeatMap GetHeatmap()
		{
			return _workflow.GetHeatmap();
		}

		public void ResetHeatmap()
		{
			_workflow.ResetHeatmap();
		}

		public void ResetHistograms()
		{
			_workflow.ResetHistograms();
		}

		public void Dispose()
		{
			_workflow.Dispose();
			// The workflow is disposed first, then the config manager and the preset subscription.
			_disposables.Dispose();
		}
		#endregion Methods
	}
}
