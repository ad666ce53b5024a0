/*
 * Manages the video-panel config file under the UI config directory and exposes changes to it as
 * models. Each setter hands CommonEx.Invoke one shared scheduler, an edit and a logging error
 * handler. The edit loads the stored config as a model, rebuilds it with one or two parts
 * replaced, converts it back and saves it through the ConfigManager. ObserveConfig turns each
 * config pair from the ConfigManager into a previous/current pair of models.
 */
using System;
using System.Linq;
using System.IO;
using System.Reactive.Concurrency;
using UtilsWpf;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Configs;
using UtilsCommon;
using Ixnotro.Common.Configs;
using UtilsDisposables;
using Loggers;

namespace DravoDor.Configs.PanelVideoChannelsConfig
{
	internal class VideoPanelConfigManager : ConfigManagerBase<VideoPanelConfigManager>, IVideoPanelConfigManager
	{
		/// <summary>
		/// Folder name combined with the UI base config directory to form the storage location.
		/// </summary>
		private const string Path = "VideoPanelConfig";
		private readonly ConfigManager<VideoPanelConfig> _confManager;
		/// <summary>
		/// Static, so every instance shares one EventLoopScheduler, which runs its queued work one
		/// item at a time on a single dedicated thread.
		/// </summary>
		private static readonly IScheduler _ctx = new EventLoopScheduler();

		public IObservable<ConfigsPair<VideoPanelConfigModel>> ObserveConfig { get; }

		public IObservable<bool> ObserveProcessing => _confManager.ObserveProcessing;

		/// <summary>
		/// Delegates to ConfigManagerBase, passing the private constructor as the factory.
		/// </summary>
		public static VideoPanelConfigManager Get() => ConfigManagerBase<VideoPanelConfigManager>.Get(() => new VideoPanelConfigManager());

		/// <summary>
		/// Tracks the ConfigManager so that Dispose can release it.
		/// </summary>
		private readonly CompositeTrack _disposables = new CompositeTrack();

		private VideoPanelConfigManager()
		{
			// Creates the base directory before the ConfigManager is given a path beneath it; a
			// failure here is only logged.
			PreparePath();
			_confManager = new ConfigManager<VideoPanelConfig>(System.IO.Path.Combine(EnvironmentUiConfig.UiBaseConfigDir, Path), EnvironmentConfig.ConfigName, DefaultConfig, _ctx, GetType().Name);
			_disposables.Add(_confManager);
			// Previous is null-checked because a pair may have no earlier config, while Current is
			// converted directly. Errors in the pipeline go to the logger.
			ObserveConfig =
				_confManager.ObserveConfig.Select(it => new ConfigsPair<VideoPanelConfigModel>(it.Previous?.Convert(), it.Current.Convert()),
						e =>
						{
							LoggerEx.Log(e);
						}).ReplayShare();
		}

		/// <summary>
		/// Replaces only the layout type and keeps every other field from the stored config. If
		/// Load returns null, reading value's properties throws inside the edit, which goes to the
		/// error handler, and nothing is saved.
		/// </summary>
		public void SetVideoPanelType(VideoLayoutsTypes vptype)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				var value = this.Load();
				var result = new VideoPanelConfigModel(vptype, value.Layout, value.CustomColumns, value.CustomRows, value.DefaultPanels, value.CustomPanels);
				this._confManager.Save(result.Convert());
			},
			e =>
			{
				LoggerEx.Log(e);
			});
		}

		/// <summary>
		/// The model constructor raises columns below 2 to 2 and rows below 1 to 1, so (0, 0) is
		/// saved as 2 columns by 1 row.
		/// </summary>
		public void SetCustomLayout(int columns, int rows)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				var value = this.Load();
				var result = new VideoPanelConfigModel(value.VideoPanelsType, value.Layout, columns, rows, value.DefaultPanels, value.CustomPanels);
				this._confManager.Save(result.Convert());
			}, e =>
			{
				LoggerEx.Log(e);
			});
		}


		/// <summary>
		/// Replaces the custom grid size and the custom channel list in a single load-modify-save
		/// rather than two.
		/// </summary>
		public void SetCustomSettings(int customColumns, int customRows, UiChannelConfigModel[] panels)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				var value = this.Load();
				var result = new VideoPanelConfigModel(value.VideoPanelsType, value.Layout, customColumns, customRows, value.DefaultPanels, panels);
				this._confManager.Save(result.Convert());
			}, e =>
			{
				LoggerEx.Log(e);
			});
		}

		/// <summary>
		/// Replaces the preset layout and the default channel list, keeping the custom side as
		/// stored.
		/// </summary>
		public void SetDefaultSettings(VideoLayouts layout, UiChannelConfigModel[] panels)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				var value = this.Load();
				var result = new VideoPanelConfigModel(value.VideoPanelsType, layout, value.CustomColumns, value.CustomRows, panels, value.CustomPanels);
				this._confManager.Save(result.Convert());
			}, e =>
			{
				LoggerEx.Log(e);
			});
		}

		/// <summary>
		/// Swaps the created time and position of two custom channels; if either id is not found,
		/// it returns without saving.
		/// </summary>
		public void SwapCustomChannels(Id<ICoreChannelConfigModel> chan1, Id<ICoreChannelConfigModel> chan2)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				try
				{
					var value = this.Load();
					var old = value.CustomPanels.FirstOrDefault(i => i.CoreChannelId == chan1);
					var next = value.CustomPanels.FirstOrDefault(i => i.CoreChannelId == chan2);

					if (old == null || next == null)
					{
						return;
					}

					// Each id keeps its identity but takes the other's created time and position:
					// A at (0,0) and B at (1,0) become A at (1,0) and B at (0,0).
					var m2 = new UiChannelConfigModel(old.CoreChannelId, next.CreatedTime, next.PositionX, next.PositionY);
					var m1 = new UiChannelConfigModel(next.CoreChannelId, old.CreatedTime, old.PositionX, old.PositionY);
					// Every entry for either id is dropped from the rest, and the two rebuilt
					// entries are put first; Distinct by id value is then applied, with its errors
					// logged.
					UiChannelConfigModel[] customs = value.CustomPanels.Where(i => i.CoreChannelId != chan1 && i.CoreChannelId != chan2).StartWith(m2, m1).Distinct(i => i.CoreChannelId.Value, e => LoggerEx.Log(e)).ToArray();
					var result = new VideoPanelConfigModel(value.VideoPanelsType, value.Layout, value.CustomColumns, value.CustomRows, value.DefaultPanels, customs);

					this._confManager.Save(result.Convert());
				}
				catch(Exception e)
				{
					LoggerEx.Log(e);
				}
			}, e =>
			{
				LoggerEx.Log(e);
			});
		}
		/// <summary>
		/// The same swap as SwapCustomChannels, applied to DefaultPanels; the result replaces the
		/// default list, and the custom list is kept.
		/// </summary>
		public void SwapDefaultChannels(Id<ICoreChannelConfigModel> chan1, Id<ICoreChannelConfigModel> chan2)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				try
				{
					var value = this.Load();
					var old = value.DefaultPanels.FirstOrDefault(i => i.CoreChannelId == chan1);
					var next = value.DefaultPanels.FirstOrDefault(i => i.CoreChannelId == chan2);

					if (old == null || next == null)
					{
						return;
					}

					var m2 = new UiChannelConfigModel(old.CoreChannelId, next.CreatedTime, next.PositionX, next.PositionY);
					var m1 = new UiChannelConfigModel(next.CoreChannelId, old.CreatedTime, old.PositionX, old.PositionY);
					UiChannelConfigModel[] customs = value.DefaultPanels.Where(i => i.CoreChannelId != chan1 && i.CoreChannelId != chan2).StartWith(m2, m1).Distinct(i => i.CoreChannelId.Value, e => LoggerEx.Log(e)).ToArray();
					var result = new VideoPanelConfigModel(value.VideoPanelsType, value.Layout, value.CustomColumns, value.CustomRows, customs, value.CustomPanels);

					this._confManager.Save(result.Convert());
				}
				catch (Exception e)
				{
					LoggerEx.Log(e);
				}
			}, e =>
			{
				LoggerEx.Log(e);
			});
		}


		/// <summary>
		/// Saves the given model as a whole, without reading the stored config first.
		/// </summary>
		public void SaveModel(VideoPanelConfigModel model)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				_confManager.Save(model.Convert());
			}, e =>
			{
				LoggerEx.Log(e);
			});
		}

		/// <summary>
		/// Converts the stored config to a model, or returns null when the ConfigManager gives
		/// none.
		/// </summary>
		private VideoPanelConfigModel Load()
		{
			var value = _confManager.Load(0);
			if (value == null)
			{
				return null;
			}
			return value.Convert();
		}


		/// <summary>
		/// Removes from both lists each entry whose id appears in ids.
		/// </summary>
		public void RemoveChannels(Id<ICoreChannelConfigModel>[] ids)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				var value = this.Load();
				// GroupJoin pairs each panel with its matching ids; a panel with no match is kept,
				// and one with any match becomes null and is filtered out. Panels A, B, C with ids
				// [B] leave A and C; an empty ids array keeps them all.
				var defaults = value.DefaultPanels
								.GroupJoin(ids, i => i.CoreChannelId, i => i, (o, c) => c.Count() == 0 ? o : null)
								.Where(i => i != null)
								.ToArray();
				var customs = value.CustomPanels
								.GroupJoin(ids, i => i.CoreChannelId, i => i, (o, c) => c.Count() == 0 ? o : null)
								.Where(i => i != null)
								.ToArray();
				var result = new VideoPanelConfigModel(value.VideoPanelsType, value.Layout, value.CustomColumns, value.CustomRows, defaults, customs);
				this._confManager.Save(result.Convert());
			}, e =>
			{
				LoggerEx.Log(e);
			});
		}
		/// <summary>
		/// Unlike RemoveChannels, this also applies Distinct by id value to both lists.
		/// </summary>
		public void RemoveChannel(Id<ICoreChannelConfigModel> id)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				var value = this.Load();
				var defaults = value.DefaultPanels.Where(i => i.CoreChannelId != id).Distinct(i => i.CoreChannelId.Value, e => LoggerEx.Log(e)).ToArray();
				var customs = value.CustomPanels.Where(i => i.CoreChannelId != id).Distinct(i => i.CoreChannelId.Value, e => LoggerEx.Log(e)).ToArray();
				var result = new VideoPanelConfigModel(value.VideoPanelsType, value.Layout, value.CustomColumns, value.CustomRows, defaults, customs);
				this._confManager.Save(result.Convert());
			}, e =>
			{
				LoggerEx.Log(e);
			});
		}

		/// <summary>
		/// Replaces only the preset layout.
		/// </summary>
		public void SetLayout(VideoLayouts layout)
		{
			CommonEx.Invoke(_ctx, () =>
			{
				var value = this.Load();
				var result = new VideoPanelConfigModel(value.VideoPanelsType, layout, value.CustomColumns, value.CustomRows, value.DefaultPanels, value.CustomPanels);
				this._confManager.Save(result.Convert());
			}, e =>
			{
				LoggerEx.Log(e);
			});
		}

		/// <summary>
		/// Passed to the ConfigManager as its default: layout type Default, preset l2_1, a custom
		/// grid of 3 columns by 2 rows, and no channels in either list.
		/// </summary>
		private VideoPanelConfig DefaultConfig()
		{
			return 
				VideoPanelConfig.Create(
						VideoLayoutsTypes.Default, 
						VideoLayouts.l2_1, 
						3, 
						2, 
						new UiChannelConfig[0],
						new UiChannelConfig[0]);
		}

		private void PreparePath()
		{
			try
			{
				// Does nothing if the directory already exists.
				Directory.CreateDirectory(EnvironmentUiConfig.UiBaseConfigDir);
			}
			catch (Exception e)
			{
				LoggerEx.Log(e);
			}
		}
		/// <summary>
		/// Only the disposing path releases the tracked ConfigManager; the finalizer path does
		/// nothing.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (!disposing)
			{
				return;
			}

			Release(_disposables);
		}
	}
}
