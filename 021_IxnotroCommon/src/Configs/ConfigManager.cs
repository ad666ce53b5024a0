/*
 * Keeps one XML config of type T in sync between its file, a BackupManager copy and subscribers.
 * The constructor creates the folder and builds ObserveConfig over a one-value replay subject. It
 * watches the file so that a change republishes Load() and a deletion republishes the default,
 * then schedules the first Load on the given scheduler. Load falls back from the file to the
 * backup and then to getDefault, which it also saves. Save raises a processing flag in the
 * type-wide notifier, and that flag is cleared when a config next passes through ObserveConfig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Xml.Serialization;
using Ixnotro.Backup;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsXml;

namespace Ixnotro.Common.Configs
{
	/// <summary>
	/// previous and current config pair
	/// </summary>
	public class ConfigsPair<T>
	{
		public T Previous { get; }
		public T Current { get; }
		public ConfigsPair(T prev, T cur)
		{
			Previous = prev;
			Current = cur;
		}
	}

	public static class ConfigProcessingNotifier
	{
		/// <summary>
		/// Shared by every manager and every T, so subscribers filter by DataType; as a plain
		/// Subject it replays nothing to late subscribers.
		/// </summary>
		static readonly Subject<LoadingType> SubjProcessing = new Subject<LoadingType>();

		public static IObservable<bool> GetObserveProcessing(Type type) =>
			SubjProcessing.Where(i => type == i.DataType).Select(it => it.State);

		public static void Notify(Type type, bool state) =>
			SubjProcessing.OnNext(new LoadingType(type, state));
	}


	/// <summary>
	/// config event's class manager
	/// </summary>
	public class ConfigManager<T> : DisposableBase
	{
		/// <summary>
		/// Keeps only the latest config, so a late subscriber still receives the current value.
		/// </summary>
		readonly ReplaySubject<T> _subjConfig = new ReplaySubject<T>(1);
		readonly CompositeTrack _disposables = new CompositeTrack();
		readonly Func<T> _getDefault;
		readonly string _configName;
		readonly string _configPath;
		readonly Type _dataType;

		public IObservable<ConfigsPair<T>> ObserveConfig { get; }
		public IObservable<bool> ObserveProcessing => ConfigProcessingNotifier.GetObserveProcessing(typeof(T));


		#region public methods

		/// <summary>
		/// make it obj
		/// </summary>
		/// <param name="path">local path</param>
		/// <param name="name">file config name with extension</param>
		/// <param name="getDefault">function, retur default config</param>
		/// <param name="ctx"> context sheduler</param>
		/// <param name="configName"></param>
		public ConfigManager(string path, string name, Func<T> getDefault, IScheduler ctx, string configName )
		{
			try
			{
				_dataType = typeof(T);
				Directory.CreateDirectory(path);

				//  config file from user
				_configPath = Path.Combine(path, name);
				_getDefault = getDefault;
				_configName = configName;

				// Zip pairs each value with the one before it, seeded by a single default(T):
				// values A then B give (default, A) and (A, B). Pairs with a null current are
				// dropped, and each pair that passes clears the processing flag.
				ObserveConfig =
					_subjConfig
					.Zip(_subjConfig.StartWith(new T[1]), (c, p) => new ConfigsPair<T>(p, c))
					.Where(it => !Equals(it.Current, null))
					.ObserveOnSafe(ctx)
					.DoSafe(OnConfigPublished, e => LoggerEx.Log(e));

				//==========  monitor file  ===================
				//  changeling if file contents
				var watcher = _disposables.AddNew(new FileSystemWatcher(path));
				watcher.Filter = name;
				watcher.EnableRaisingEvents = true;

				// Changed events are collected in 100 ms windows and empty windows are skipped, so
				// a burst of writes within one window triggers a single reload; the Deleted stream
				// below works the same way.
				Observable
				.Buffer(Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
					h => watcher.Changed += h, h => watcher.Changed -= h), TimeSpan.FromMilliseconds(100))
				.Where(i => i.Count > 0)
				.ObserveOnSafe(ctx)
				.Subscribe(
					OnConfigFileChanged, 
					e => Loggers.Logger.Log(e), 
					_disposables);

				//  deletin'
				Observable
				.Buffer(Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
				h => watcher.Deleted += h, h => watcher.Deleted -= h), TimeSpan.FromMilliseconds(100))
				.Where(i => i.Count > 0)
				.ObserveOnSafe(ctx)
				.Subscribe(OnConfigFileDeleted, e => Loggers.Logger.Log(e), _disposables);
				//==============================================

				ctx.Invoke(
					PublishLoaded,
					e => LoggerEx.Log(e),
					_disposables);
			}
			catch (Exception e)
			{
				// The failure is only logged, so members assigned after the failing step stay
				// unset.
				LoggerEx.Log(e);
			}
		}

		/// <summary>
		/// backup & save
		/// </summary>
		public bool Save(T conf)
		{
			// Null is refused before any processing notification is sent.
			if (conf == null) return false;

			try
			{
				// On success no false is sent here; OnConfigPublished clears the flag when the
				// reloaded config reaches ObserveConfig.
				ConfigProcessingNotifier.Notify(_dataType, true);

				var xsSerializer = new XmlSerializer(typeof(T));
				using (var sw = new StreamWriter(_configPath))
				{
					xsSerializer.Serialize(sw, conf);
					sw.Flush();
					sw.Close();
				}
				// Runs after the file is written, so a failure here still returns false with the
				// new file already on disk.
				SaveTemp(_configPath,conf);
			}
			catch (Exception e)
			{
				ConfigProcessingNotifier.Notify(_dataType, false);
				LoggerEx.Log(e);
				return false;
			}

			// Returns true when saving completed; a null argument or a save that threw yields false.
			return true;
		}

		void SaveTemp(string path, T conf)
		{
			// Round-trips the config and stores the backup only when the serialized text
			// deserializes to non-null.
			var ser = conf.Serialize();
			var deser = ser.Deserialize<T>();
			if (deser == null) return;
			BackupManager.SaveConfig(_configName, ser);
		}

		T TryTemp(string path)
		{
			// Reads the backup that SaveTemp stored under _configName and logs it before
			// deserializing.
			var raw =BackupManager.GetConfig(_configName);
			Loggers.LoggerEx.Log("------------------  TRY TEMP  " + path + " " + Environment.NewLine + raw);
			return raw.Deserialize<T>();
		}

		/// <summary>
		/// seems like deprecated
		/// </summary>
		public bool Exists() => new FileInfo(_configPath).Exists;

		/// <summary>
		/// use it, when  other managers aren't inited yet
		/// because they can be inited from defaults
		/// require it to memory-blocking, when settings changed
		/// </summary>
		public static T LoadInitial(string path)
		{
			try
			{
				var info = new FileInfo(path);
				if (info.Exists && info.Length > 0)
				{
					// Unlike Load, a missing, empty or unreadable file gives default(T), with no
					// backup or getDefault fallback.
					var xsSerializer = new XmlSynonymDeserializer(typeof(T));
					using (var sr = new StringReader(File.ReadAllText(path)))
					{
						var conf = (T)xsSerializer.Deserialize(sr);
						sr.Close();
						return conf;
					}
				}
			}
			catch (Exception e)
			{
				LoggerEx.Log(e);
			}

			return default(T);
		}

		/// <summary>
		/// loads config
		/// </summary>
		/// <returns>config instance or null</returns>
		public T Load(int count=0)
		{
			try
			{
				var info = new FileInfo(_configPath);
				// A missing or empty file skips to getDefault at the end without saving it.
				if (info.Exists && info.Length > 0)
				{
					try
					{
						var xsSerializer = new XmlSynonymDeserializer(typeof (T));
						using (var sr = new StringReader(File.ReadAllText(_configPath)))
						{
							T conf = default(T);
							try
							{
								conf = (T) xsSerializer.Deserialize(sr);
							}
							catch (Exception e)
							{
								LoggerEx.Log(e);
							}
							sr.Close();

							if (conf != null)
							{
								return conf;
							}

							// Parsing failed or gave null, so the backup is tried next and then
							// the default; saving the default rewrites the file and the backup.
							T cip = TryTemp(_configPath);
							if (cip == null)
							{
								var def = _getDefault();
								try
								{
									Save(def);
								}
								catch
								{
								}
								return def;

							}

							return cip;
						}
					}
					catch (Exception e) when (!(e is IOException))
					{
						// Non-IO failures are logged and answered from the backup alone, skipping
						// getDefault.
						LoggerEx.Log(e);
						return TryTemp(_configPath);
					}
				}
			}
			catch (IOException)
			{
				// FileNotFoundException
				Thread.Sleep(50);
				// An IOException is retried after 50 ms while count is 0 to 9, so there are at
				// most 11 attempts before getDefault.
				if(count<10)
				return Load(count=count+1);
			}
			catch (Exception e)
			{
				LoggerEx.Log(e);
			}

			return _getDefault();
		}

		#endregion



		#region private methods  -----------------------------------

		/// <summary>
		/// call this, if it's nessesary
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposes the watcher, both watcher subscriptions and the scheduled initial load.
				_disposables.Dispose(e => LoggerEx.Log(e));
			}
		}

		#endregion



		private void OnConfigPublished(ConfigsPair<T> dat)
		{
			ConfigProcessingNotifier.Notify(_dataType, false);
		}

		void OnConfigFileChanged(IList<EventPattern<FileSystemEventArgs>> events)
		{
			// Reloads once per buffered burst of Changed events.
			_subjConfig.OnNext(Load());
		}

		void OnConfigFileDeleted(IList<EventPattern<FileSystemEventArgs>> events)
		{
			// Publishes the default without writing a new file.
			_subjConfig.OnNext(_getDefault());
		}

		void PublishLoaded()
		{ 
			_subjConfig.OnNext(Load());
		}
	}
}
