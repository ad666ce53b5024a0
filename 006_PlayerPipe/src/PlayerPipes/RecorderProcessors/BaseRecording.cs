/*
 * Chooses and runs one recording strategy for a video pipeline, and drives a shared RecordingJob
 * that starts, writes, flushes and stops files. Create stops and flushes the previous strategy's
 * job, then reuses that job or builds one. It picks a subclass from the configured mode after
 * filtering that mode through permission bits. The caller then feeds each strategy frames through
 * NewFrame, event batches through SetEvent and analytics metadata through CollectMetadata.
 * RecordingState publishes whether the mode's time conditions hold. SetEvent returns a rebuilt
 * event collection that carries the current file name, folder and recording start.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;
using Loggers;
using Player.Interfaces;
using Player.Playback;

// ReSharper disable StringLiteralTypo

namespace Player.Pipe.PlayerPipes.RecorderProcessors
{
	/// <summary>
	/// Each subclass drives the RecordingJob handed to it at construction, and Create may pass that
	/// same job on to the next strategy when the mode changes.
	/// </summary>
	abstract class BaseRecording
	{
		/// <summary>
		/// Create reads this from the previous instance so one job survives mode switches; it is
		/// null only for the NoRecording built when dll is null.
		/// </summary>
		protected RecordingJob _recJob;

		protected BaseRecording(RecordingJob rec)
		{
			_recJob = rec;
		}

		public abstract IObservable<string> ObserveNewRecording { get; }
		/// <summary>
		/// Subclass constructors set this: a BehaviorSubject in the time-dependent modes so late
		/// subscribers get the latest state, a single-value Observable.Return in the fixed modes.
		/// </summary>
		public   IObservable<RecordingStatusModel> RecordingState { get; protected set; }

		public abstract IObservable<string> ObserveRecordingDone { get; }


		/// <summary>
		/// Returns null if anything in the body throws, because processor is still null when the
		/// catch logs and falls through. Example: conf.Status OnSchedule with a permission lacking
		/// bit 25 maps to Disabled, so a NoRecording wrapping the reused job is returned.
		/// </summary>
		public static BaseRecording Create(IScheduler ctx, AnalyticsModel model, CoreRecordingConfigModel conf, PlayFlowData dll, 
		                                   BaseRecording source, int permission, double videoFps)
		{
			BaseRecording processor = null;
			try
			{
				// The old job is stopped and flushed before the new strategy calls InitEncoder on
				// it. The null-conditional calls make a first call with no source a no-op.
				source?._recJob?.StopRecording();
				source?._recJob?.FlashRecording();

				// This exit drops any job the source held: the returned NoRecording has a null
				// job.
				if (dll == null)
					return new NoRecording(null, conf);

				var rec = source?._recJob ?? new RecordingJob(ctx, dll);
				// Runs for both a reused and a newly built job, so the analytics model always
				// matches the latest call.
				rec.UpdateAnalyticsModel(model);
				switch (GetStatus(conf.Status, permission))
				{
					case ERecordingStatuses.Permanent:
						LoggerEx.Log($"{Environment.NewLine}___ CREATING Permanent Recording{Environment.NewLine}rec == null > {rec == null}");
						processor = new PermanentRecording(rec, conf);
						break;
					case ERecordingStatuses.OnSchedule:
						LoggerEx.Log("___ CREATING SchedulerRecording");
						processor = new SchedulerRecording(rec, conf);
						break;
					case ERecordingStatuses.OnEventsSingle:
						processor = new SingleEventRecording(rec, conf, videoFps);
						break;
					case ERecordingStatuses.OnEventsLong:
						processor = new LongEventRecording(rec, conf);
						break;
					default:
						processor = new NoRecording(rec, conf);
						break;
				}
			}
			catch (Exception e)
			{
				LoggerEx.Log(e);
			}

			return processor;
		}

		/// <summary>
		/// Worked example: perm 1 &lt;&lt; 24 (16777216) with OnEventsSingle returns
		/// OnEventsSingle, but the same perm with OnSchedule returns Disabled. Statuses other than
		/// the four modes also end as Disabled.
		/// </summary>
		private static ERecordingStatuses GetStatus(ERecordingStatuses stat, int perm)
		{
			LoggerEx.LogDebug1($"RECORDING =>  ------------- {perm}            state:{stat}");

			// Scheduled recording needs bit 25 of the permission mask and event modes need bit 24;
			// Permanent needs no bit. Any mode whose bit is missing falls back to Disabled, so a
			// denied mode records nothing instead of failing.
			if (stat == ERecordingStatuses.OnSchedule && (perm & (1 << 25)) > 0)
			{
				return stat;
			}

			if (stat == ERecordingStatuses.OnEventsLong || stat == ERecordingStatuses.OnEventsSingle)
			{
				if ((perm & (1 << 24)) > 0)
					return stat;
			}

			if (stat == ERecordingStatuses.Permanent)
				return stat;

			return ERecordingStatuses.Disabled;
		}

		/// <summary>
		/// Only LongEventRecording overrides this; the other modes ignore it.
		/// </summary>
		public virtual void Flash()
		{
		}

		/// <summary>
		/// The path is the folder new files go into. The scheduled and permanent modes compare size
		/// with the job's DestinationFileSize to decide when to roll over to a new file.
		/// </summary>
		public abstract void NewFrame(int size, string path);

		/// <summary>
		/// Uses local time. Only the first TimeIntervals entry whose Day, cast to DayOfWeek (Sunday
		/// = 0), matches today is consulted, and only if its Interval lists the current hour.
		/// Example: Tuesday 14:35 needs an entry with Day 2 whose Interval contains 14. A missing
		/// entry or null Interval gives false.
		/// </summary>
		protected bool InTimeInterval(CoreRecordingConfigModel conf)
		{
			var now = DateTime.Now;
			var timeOfDay = now.TimeOfDay;
			var day = now.DayOfWeek;
			var interval = conf.TimeIntervals.FirstOrDefault(i => (DayOfWeek)i.Day == day)?.Interval;
			
			return interval?.Any(i => i == timeOfDay.Hours) == true;
		}

		public abstract void CollectMetadata(VAnalytics.Types.VAMetadata meta);
		public abstract EventModelsCollection SetEvent(EventModelsCollection evcollection);

		/// <summary>
		/// Starts a file when an event batch contains the start type of a LongEventPairs pair, and
		/// keeps it until its StopCriteria are met or the time window closes. Its new and done
		/// streams are never pushed to.
		/// </summary>
		private class LongEventRecording : BaseRecording
		{
			private readonly CoreRecordingConfigModel _conf;
			private readonly System.Reactive.Subjects.ISubject<string> _subjNewRecording = new System.Reactive.Subjects.Subject<string>();
			private readonly System.Reactive.Subjects.ISubject<string> _subjRecordingDone = new System.Reactive.Subjects.Subject<string>();
			private readonly System.Reactive.Subjects.ISubject<RecordingStatusModel> _subjRecModel;
			/// <summary>
			/// Null means idle. Non-null means a file is open and these criteria decide when it
			/// ends.
			/// </summary>
			private StopCriteria _stopCriteria;
			/// <summary>
			/// Empty until the first NewFrame, so a start before any frame combines an empty folder
			/// with the file name.
			/// </summary>
			private string _lastPath = "";

			public LongEventRecording(RecordingJob rec, CoreRecordingConfigModel conf) : base(rec)
			{
				_conf = conf;
				// Field initializers run before this body, so the true assigned at the declaration
				// of lastInTime is overwritten here.
				lastInTime = (!_conf.TimedEventsRecording || InTimeInterval(_conf));
				_subjRecModel =
					new System.Reactive.Subjects.BehaviorSubject<RecordingStatusModel>(
						new RecordingStatusModel(ERecordingStatuses.OnEventsLong,
												 _conf.TimedEventsRecording,
												 lastInTime));
				RecordingState = _subjRecModel;

				rec.InitEncoder(conf.Bitrate, conf.Fps, conf.FileFormat, ERecStatuses.OnEventsLong);
			}


			bool lastInTime = true;

			/// <summary>
			/// Only records the folder and publishes window changes; starting and stopping happen
			/// in SetEvent.
			/// </summary>
			public override void NewFrame(int size, string path)
			{
				_lastPath = path;
				var inTime = !_conf.TimedEventsRecording || InTimeInterval(_conf);
				if(lastInTime != inTime)
				{
					_subjRecModel.OnNext(
						new RecordingStatusModel(ERecordingStatuses.OnEventsLong,
												 _conf.TimedEventsRecording,
												 inTime));
					lastInTime = inTime;
				}
			}

			public override void CollectMetadata(VAnalytics.Types.VAMetadata meta)
			{
				_recJob?.CollectMetadata(meta);
			}

			public override EventModelsCollection SetEvent(EventModelsCollection evcollection)
			{
				var fileSaved = "";
				var evs = evcollection.Events;

				try
				{
					var inTime = !_conf.TimedEventsRecording || InTimeInterval(_conf);

					if (_stopCriteria == null)
					{
						// The join yields results in LongEventPairs order, and only the first is
						// used. startStopText begins with a space, so a Tripwire rule gives
						// "[Line<hash>]  [Start - Stop]" and no rule gives "[Scene]  [Start -
						// Stop]".
						var fileNamePart = (from l in _conf.LongEventPairs
											join e in evs on l.Start equals e.EventType
											let startStopText = $" [{EventTypeName(l.Start)} - {EventTypeName(l.Stop)}]"
											select e.Rule == null ? $"[Scene] {startStopText}" :
													string.Format("[{0}{1}] {2}",
                                                                    e.Rule.RuleType == RuleTypesModels.Scene ? "Scene" 
                                                                        : (e.Rule.RuleType == RuleTypesModels.Tripwire ? "Line" : "Zone"),
																	e.Rule.Id.GetHashCode(),
																	startStopText)).FirstOrDefault();

						// An event outside the window leaves the strategy idle; no criteria are
						// stored.
						if (fileNamePart != null && inTime)
						{
							fileSaved = $"{fileNamePart} {DateTime.Now:yyyy-MM-dd HH-mm-ss}.{_recJob.FileFormat.ToString()}";
							LoggerEx.Log(fileSaved);
							_recJob.StartRecording(System.IO.Path.Combine(_lastPath, fileSaved));
							// The criteria are built from the same batch that started the file.
							_stopCriteria = StopCriteria.CreateCriteria(evs);
						}
					}
					else
					{
						// While recording, every batch reports the current file name, including
						// the batch that ends it, because this is read before the stop.
						if (!string.IsNullOrWhiteSpace(_recJob.DestinationFile))
							fileSaved = new System.IO.FileInfo(_recJob.DestinationFile).Name;

						// An out-of-window stop is only noticed when an event batch arrives, not
						// on frames. Here the job is flushed before it is stopped, the reverse of
						// Create's order.
						if (_stopCriteria.MeetConditions(evs) || !inTime)
						{
							_stopCriteria = null;

							_recJob.FlashRecording();
							_recJob.StopRecording();
						}
					}
				}
				catch (Exception e)
				{
					LoggerEx.Log(e);
				}

				// When no file is reported, the folder is also reported as empty.
				return new EventModelsCollection(evs,
				                                 evcollection.Counters.ToArray(),
				                                 evcollection.TypedCounters.ToArray(),
				                                 _recJob.CurrentRecordingStart, 
				                                 evcollection.StorageSnapshotName, 
				                                 evcollection.RecentSnapshotName,
				                                 fileSaved,
				                                 string.IsNullOrWhiteSpace(fileSaved) ? "" : _lastPath);
			}


			/// <summary>
			/// Returns to idle, so the next matching start event opens a new file.
			/// </summary>
			public override void Flash()
			{
				_stopCriteria = null;
				_recJob.StopRecording();
			}

			string EventTypeName(EventTypeModels etype)
			{
				return etype.ToString();
			}

			public override System.IObservable<string> ObserveNewRecording { get { return _subjNewRecording; } }
			public override System.IObservable<string> ObserveRecordingDone { get { return _subjRecordingDone; } }
		}

		/// <summary>
		/// Each batch containing a configured event type asks the job to WriteEvent. The job's
		/// result says whether that began a new file, and only then are the new and done streams
		/// pushed.
		/// </summary>
		private class SingleEventRecording : BaseRecording
		{
			private readonly CoreRecordingConfigModel _conf;
			private string _path;
			private readonly System.Reactive.Subjects.ISubject<RecordingStatusModel> _subjRecModel;
			private readonly System.Reactive.Subjects.ISubject<string> _subjNewRecording = new System.Reactive.Subjects.Subject<string>();
			private readonly System.Reactive.Subjects.ISubject<string> _subjRecordingDone = new System.Reactive.Subjects.Subject<string>();
			private string _lastPath = "";
			private string _lastFileName = "";

			public SingleEventRecording(RecordingJob rec, CoreRecordingConfigModel conf, double videoFps) : base(rec)
			{
				_conf = conf;

				_subjRecModel =
					new System.Reactive.Subjects.BehaviorSubject<RecordingStatusModel>(
						new RecordingStatusModel(ERecordingStatuses.OnEventsSingle,
												 _conf.TimedEventsRecording,
												 false));
				RecordingState = _subjRecModel;

				rec.SetVideoFps(videoFps);
				rec.InitEncoder(conf.Bitrate, conf.Fps, conf.FileFormat, ERecStatuses.OnEventsSingle);

				// metCriteria starts false to match the seed of the BehaviorSubject, so this call
				// publishes only when recording is already allowed.
				CheckIsRecording();
			}

			public override void NewFrame(int size, string path)
			{
				_path = path;
				CheckIsRecording();
			}

			/// <summary>
			/// Mirrors the last readiness published, so OnNext fires only on a change.
			/// </summary>
			bool metCriteria;
			void CheckIsRecording()
			{
				var inTime = InTimeInterval(_conf);
				var isReadyToStart = _conf.TimedEventsRecording == false 
						|| (_conf.TimedEventsRecording && inTime);
				if (metCriteria != isReadyToStart)
				{
					metCriteria = isReadyToStart;
					_subjRecModel.OnNext(
						new RecordingStatusModel(ERecordingStatuses.OnEventsSingle,
												 _conf.TimedEventsRecording,
												 isReadyToStart));
				}
			}

			public override void CollectMetadata(VAnalytics.Types.VAMetadata meta)
			{
				_recJob?.CollectMetadata(meta);
			}

			public override EventModelsCollection SetEvent(EventModelsCollection evcollection)
			{
				// An empty batch comes back unchanged, without file name or folder.
				if (evcollection.Events.Length == 0)
				{
					return evcollection;
				}

				var evs = evcollection.Events;

				// Duplicate types in the corrected list would repeat events, but only the first
				// match is used below.
				var matchedEvents =
					(from i in evs
						join t in EventsProcessor.EventsPreprocessor.EventTypesCorrect(_conf.SingleEventTypes) 
							on i.EventType equals t
						select i)
						.ToArray();
				
				var inTime = InTimeInterval(_conf);
				var isReadyToStart = _conf.TimedEventsRecording == false || (_conf.TimedEventsRecording && inTime);
				// An empty Origin list accepts any batch. Otherwise any event in the batch, not
				// only the matched one, may carry a listed origin.
				var hasOrigin = _conf.Origin.Length == 0 || evs.Any(e => _conf.Origin.Any(o => o == e.Origin));

				var result = evcollection;
				
				// _path stays null until the first NewFrame, so events before any frame are not
				// recorded.
				if (matchedEvents.Length > 0 && isReadyToStart && hasOrigin && _path != null)
				{
					var e = matchedEvents.FirstOrDefault();
					var evName = e.EventType.ToString();
					var rulename = "Scene";
					if (e.Rule != null)
					{
						var ruleId = e.Rule.Id;
						int ruleHash = ruleId.GetHashCode();
						var ruleTypeName = e.Rule.RuleType == RuleTypesModels.Scene ? "Scene"
							: (e.Rule.RuleType == RuleTypesModels.Tripwire ? "Line" : "Zone");
						rulename = $"{ruleTypeName}{ruleHash}";
					}
					// Milliseconds keep names distinct when events arrive within the same second.
					var fileNamePart = $"[{evName}] [{rulename}]" +
					                   $" {DateTime.Now:yyyy-MM-dd HH-mm-ss.fff}.{_recJob.FileFormat.ToString()}";

					var saveResult = _recJob.WriteEvent(System.IO.Path.Combine(_path, fileNamePart));

					// Ok clears the reported name. RecordingStarted announces the new name and the
					// previous one as done. RecordingNotStarted leaves state as it was. Any other
					// result clears the name.
					if (saveResult == Result.Ok)
					{
						_lastFileName = "";
						_lastPath = _path;
					}
					else if (saveResult != Result.RecordingNotStarted)
					{
						if (saveResult == Result.RecordingStarted)
						{
							_subjNewRecording.OnNext(fileNamePart);
							// On the first file _lastFileName is still empty, so the done stream
							// receives an empty string.
							_subjRecordingDone.OnNext(_lastFileName);
							_lastFileName = fileNamePart;
							_lastPath = _path;
						}
						else
						{
							_lastFileName = "";
							_lastPath = _path;
						}
					}

					var typedCounters = evcollection.TypedCounters.ToArray();
					var counters = evcollection.Counters.ToArray();
					var events = evs;
					var counters2 = counters;
					var typedCounters2 = typedCounters;

					// When the conditions above fail, result stays the input collection, so no
					// file information is added.
					result = new EventModelsCollection(events,
					                                   counters2,
					                                   typedCounters2,
					                                   _recJob.CurrentRecordingStart,
					                                   evcollection.StorageSnapshotName,
													   evcollection.RecentSnapshotName,
					                                   _lastFileName,
					                                   _lastPath);
				}

				return result;
			}

			public override IObservable<string> ObserveNewRecording { get { return _subjNewRecording; } }
			public override IObservable<string> ObserveRecordingDone { get { return _subjRecordingDone; } }
		}

		/// <summary>
		/// Records continuously during the configured hours and rolls over to a new timestamped
		/// file when the job's file reaches the frame's size limit.
		/// </summary>
		private class SchedulerRecording : BaseRecording
		{
			private readonly CoreRecordingConfigModel _conf;
			private readonly System.Reactive.Subjects.ISubject<RecordingStatusModel> _subjRecModel;
			private readonly System.Reactive.Subjects.ISubject<string> _subjNewRecording = new System.Reactive.Subjects.Subject<string>();
			private readonly System.Reactive.Subjects.ISubject<string> _subjRecordingDone = new System.Reactive.Subjects.Subject<string>();
			private bool conditionsMet;

			public SchedulerRecording(RecordingJob rec, CoreRecordingConfigModel conf) : base(rec)
			{
				_conf = conf;
				_subjRecModel =
					new System.Reactive.Subjects.BehaviorSubject<RecordingStatusModel>(
						new RecordingStatusModel(ERecordingStatuses.OnSchedule,
												 true,
												 false));
				RecordingState = _subjRecModel;

				rec.InitEncoder(conf.Bitrate, conf.Fps, conf.FileFormat, ERecStatuses.OnSchedule);
			}

			public override void NewFrame(int size, string path)
			{
				try
				{
					// Readiness is published only on a change of window state, but the rollover
					// check below runs on every in-window frame.
					if (InTimeInterval(_conf))
					{
						if (!conditionsMet)
						{
							conditionsMet = true;
							_subjRecModel.OnNext(new RecordingStatusModel(ERecordingStatuses.OnSchedule, true, conditionsMet));
						}

						// A new file starts when none is open or when the job reports a size at or
						// above the limit.
						if (_recJob.DestinationFile == null || _recJob.DestinationFileSize >= size)
						{
							var nextFileName = $"{DateTime.Now:yyyy-MM-dd HH-mm-ss}.{_recJob.FileFormat.ToString()}";
							var joinedPath = System.IO.Path.Combine(path, nextFileName);
							_recJob.StartRecording(joinedPath);
							// Both streams emit for the file just started: the done stream gets
							// its full path, the new stream only its name.
							_subjRecordingDone.OnNext(joinedPath);
							_subjNewRecording.OnNext(nextFileName);
						}
					}
					else
					{
						if (conditionsMet)
						{
							conditionsMet = false;
							_subjRecModel.OnNext(new RecordingStatusModel(ERecordingStatuses.OnSchedule, true, conditionsMet));
						}

						// Outside the hours, every frame flushes and stops the job, even when
						// nothing is recording.
						_recJob.FlashRecording();
						_recJob.StopRecording();
					}
				}
				catch (Exception e)
				{
					LoggerEx.Log(e);
				}
			}

			public override void CollectMetadata(VAnalytics.Types.VAMetadata meta)
			{
				_recJob?.CollectMetadata(meta);
			}

			public override EventModelsCollection SetEvent(EventModelsCollection evcollection)
			{
				string currentFileName = null;
				string currentFilePath = null;

				// File name and folder are reported only when the job's file exists on disk;
				// otherwise both are null.
				if (System.IO.File.Exists(_recJob.DestinationFile))
				{
					var fi = new System.IO.FileInfo(_recJob.DestinationFile);
					currentFileName = fi.Name;
					currentFilePath = fi.Directory.FullName;
				}

				var typedCounters = evcollection.TypedCounters.ToArray();
				var counters = evcollection.Counters.ToArray();
				var events = evcollection.Events.ToArray();
				var counters2 = counters;
				var typedCounters2 = typedCounters;

				return new EventModelsCollection(events,
				                                 counters2,
				                                 typedCounters2,
				                                 _recJob.CurrentRecordingStart, 
				                                 evcollection.StorageSnapshotName, 
				                                 evcollection.RecentSnapshotName, 
				                                 currentFileName, 
				                                 currentFilePath);
			}

			public override IObservable<string> ObserveNewRecording { get { return _subjNewRecording; } }
			public override IObservable<string> ObserveRecordingDone { get { return _subjRecordingDone; } }
		}

		/// <summary>
		/// Records all the time, rolling over to a new timestamped file by size, with a constant
		/// enabled state.
		/// </summary>
		class PermanentRecording : BaseRecording
		{
			private readonly System.Reactive.Subjects.ISubject<string> _subjNewRecording = new System.Reactive.Subjects.Subject<string>();
			private readonly System.Reactive.Subjects.ISubject<string> _subjRecordingDone = new System.Reactive.Subjects.Subject<string>();

			public PermanentRecording(RecordingJob rec, CoreRecordingConfigModel conf) : base(rec)
			{
				RecordingState = 
					Observable.Return(new RecordingStatusModel(ERecordingStatuses.Permanent, false, true));

				// An encoder failure is only logged, so the instance is still returned to Create's
				// caller.
				try
				{
					rec.InitEncoder(conf.Bitrate, conf.Fps, conf.FileFormat, ERecStatuses.Permanent);
				}
				catch (Exception e)
				{
					LoggerEx.Log(e);
				}
			}

			public override void NewFrame(int size, string path)
			{
				try
				{
					// The current file is flushed before the next one starts, so the rollover
					// leaves no pending data in the old file.
					if (_recJob.DestinationFile == null || _recJob.DestinationFileSize >= size)
					{
						_recJob.FlashRecording();

						var nextFileName = $"{DateTime.Now:yyyy-MM-dd HH-mm-ss}.{_recJob.FileFormat.ToString()}";
						var joinedPath = System.IO.Path.Combine(path, nextFileName);
						_recJob.StartRecording(System.IO.Path.Combine(path, nextFileName));
						_subjRecordingDone.OnNext(joinedPath);
						_subjNewRecording.OnNext(nextFileName);
					}
				}
				catch (Exception e)
				{
					LoggerEx.Log(e);
				}
			}

			public override void CollectMetadata(VAnalytics.Types.VAMetadata meta)
			{
				_recJob?.CollectMetadata(meta);
			}

			public override EventModelsCollection SetEvent(EventModelsCollection evcollection)
			{
				string currentFileName = null;
				string currentFilePath = null;

				try
				{
					// Unlike the scheduled mode, a failure reading file information is logged, and
					// the collection is still returned with null name and folder.
					if (System.IO.File.Exists(_recJob.DestinationFile))
					{
						var fi = new System.IO.FileInfo(_recJob.DestinationFile);
						currentFileName = fi.Name;
						currentFilePath = fi.Directory.FullName;
					}
				}
				catch (Exception e)
				{
					LoggerEx.Log(e);
				}
				
			   var counters = evcollection.Counters.ToArray();
			   var typedCounters = evcollection.TypedCounters.ToArray();
			   var events = evcollection.Events.ToArray();
			   var counters2 = counters;
			   var typedCounters2 = typedCounters;
			   
			   return new EventModelsCollection(events,
					   counters2,
					   typedCounters2,
					   _recJob.CurrentRecordingStart,
					   evcollection.StorageSnapshotName,
					   evcollection.RecentSnapshotName, 
					   currentFileName,
					   currentFilePath);
			}

			public override IObservable<string> ObserveNewRecording { get { return _subjNewRecording; } }
			public override IObservable<string> ObserveRecordingDone { get { return _subjRecordingDone; } }
		}

		/// <summary>
		/// Passes batches through with empty file name and folder and keeps the incoming
		/// RecordingStart.
		/// </summary>
		private class NoRecording : BaseRecording
		{
			private readonly System.Reactive.Subjects.ISubject<string> _subjNewRecording = new System.Reactive.Subjects.Subject<string>();
			private readonly System.Reactive.Subjects.ISubject<string> _subjRecordingDone = new System.Reactive.Subjects.Subject<string>();

			/// <summary>
			/// rec may be null here, since Create passes null when dll is null; no member of this
			/// class touches the job.
			/// </summary>
			public NoRecording(RecordingJob rec, CoreRecordingConfigModel conf) : base(rec)
			{
				RecordingState = 
					Observable.Return(new RecordingStatusModel(ERecordingStatuses.Disabled, false, true));
			}

			public override EventModelsCollection SetEvent(EventModelsCollection evcollection)
			{
				var typedCounters = evcollection.TypedCounters.ToArray();
				var counters = evcollection.Counters.ToArray();
				var events = evcollection.Events.ToArray();
			   var counters2 = counters;
			   var typedCounters2 = typedCounters;

			   string snapshotName = evcollection.RecentSnapshotName;
				string latest = evcollection.StorageSnapshotName;
				return new EventModelsCollection(events, counters2, typedCounters2,
				                                 evcollection.RecordingStart, latest, snapshotName, "", "");
			}

			public override void CollectMetadata(VAnalytics.Types.VAMetadata meta)
			{
			}

			public override void NewFrame(int size, string path)
			{
			}

			public override IObservable<string> ObserveNewRecording { get { return _subjNewRecording; } }
			public override IObservable<string> ObserveRecordingDone { get { return _subjRecordingDone; } }
		}
	}
}
