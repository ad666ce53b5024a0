/*
 * Exposes a set of Rx subjects as read-only observable streams, so code in this class can push
 * license, channel, snapshot, heatmap, histogram, log, recording and analytics data to
 * subscribers. The channel list and the channel collection replay their latest value to late
 * subscribers. Location init sits in a BehaviorSubject whose null seed is filtered out. Helpers
 * turn each channel's analytics model into a CameraInit whose zone and line sources carry
 * normalized points.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Communication.Interfaces;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using ValvoNia.Interfaces.Types;
using Loggers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UtilsCommon;
using UtilsDisposables;

namespace CommunicationService
{
	public class IxnotroCommunicationEmitter : IIxnotroCommunicationEmitter, IDisposable
	{
		private readonly Subject<LicenseState> _subjLicense = new Subject<LicenseState>();
		private readonly Subject<CameraInit> _subjChannelInit = new Subject<CameraInit>();
		private readonly Subject<SnapshotModel> _subjSnapshot = new Subject<SnapshotModel>();
		private readonly Subject<HeatmapModelPack> _subjHeatmap = new Subject<HeatmapModelPack>();
		private readonly Subject<HistogramModelPack> _subjHistogram = new Subject<HistogramModelPack>();
		private readonly Subject<byte[]> _subjLogs = new Subject<byte[]>();
		private readonly Subject<ChanIdValueRecord<string>> _subjRecordingStart = new Subject<ChanIdValueRecord<string>>();
		private readonly Subject<ChanIdValueRecord<string>> _subjRecordingDone = new Subject<ChanIdValueRecord<string>>();
		private readonly Subject<AnalyticsEventsPack> _subjAnalyticsEvents = new Subject<AnalyticsEventsPack>();
		/// <summary>
		/// Buffer size 1 keeps only the newest channel array, so a subscriber that attaches later
		/// receives that array at once.
		/// </summary>
		private readonly ReplaySubject<string[]> _subjChannels = new ReplaySubject<string[]>(1);
		/// <summary>
		/// Seeded with null, which ObserveLocationInit filters out, so subscribers see nothing
		/// until a real location is published.
		/// </summary>
		private readonly BehaviorSubject<LocationInit> _subjLocationInit = new BehaviorSubject<LocationInit>(null);
		private readonly ReplaySubject<IVideoChannel[]> _subjChannelsCollection = new ReplaySubject<IVideoChannel[]>(1);

		public IObservable<string[]> ObserveChannels => _subjChannels;
		public IObservable<LicenseState> ObserveLicense => _subjLicense;
		public IObservable<LocationInit> ObserveLocationInit => _subjLocationInit.Where(i => i != null);
		public IObservable<CameraInit> ObserveChannelInit => _subjChannelInit;
		public IObservable<SnapshotModel> ObserveSnapshot => _subjSnapshot;
		public IObservable<HeatmapModelPack> ObserveHeatmap => _subjHeatmap;
		public IObservable<HistogramModelPack> ObserveHistogram => _subjHistogram;
		public IObservable<byte[]> ObserveLogs => _subjLogs;
		public IObservable<ChanIdValueRecord<string>> ObserveRecordingStart => _subjRecordingStart;
		public IObservable<ChanIdValueRecord<string>> ObserveRecordingDone => _subjRecordingDone;
		public IObservable<IVideoChannel[]> ObserveChannelsCollection => _subjChannelsCollection;
		public IObservable<AnalyticsEventsPack> ObserveAnalyticsEvents => _subjAnalyticsEvents;

		private readonly CompositeTrack _disposables;

		public void RepeatInitLocation()
		{
			// Re-emits the held location to current subscribers; while only the null seed is held
			// there is nothing to repeat.
			if (_subjLocationInit.Value == null) { return; }

			_subjLocationInit.OnNext(_subjLocationInit.Value);
		}

		public void Dispose()
		{
			_disposables.Dispose();
		}

		private class LocationRecord
		{
			public Id<CoreChannelConfigModel> Id { get; }
			public string Name { get; }

			public LocationRecord(Id<CoreChannelConfigModel> id, string name)
			{
				Id = id;
				Name = name;
			}
		}

		private IObservable<IList<LocationRecord>> CombineLocationRecords(IVideoChannel[] it)
		{
			// With no channels, this emits one list holding a single record with null id and name,
			// so subscribers still get a value.
			if (it.Length == 0) { return Observable.Return(new[] { new LocationRecord(null, null) }.ToList()); }

			// Each channel's name stream becomes records tagged with that channel's id; the second
			// lambda given to each Select takes an exception and logs it.
			var recs = it.Select(ch => ch.ObserveName.Select(n => new LocationRecord(ch.Id, n),
					e => LoggerEx.Log(e, null, "CombineLocationRecords", 160)),
				e => LoggerEx.Log(e, null, "CombineLocationRecords", 162));
			// Emits a list with one record per channel, in array order, once every channel has a
			// name, and again whenever any name changes.
			return recs.CombineLatest();
		}

		private CameraInit GetCameraIint(Id<CoreChannelConfigModel> chanId, AnalyticsModel model)
		{
			var zones = model.RuleRegions?.Select(it => new
			{
				id = it.Guid,
				source = new CameraInit.Sources("Zone", it.Name, new CameraInit.Sources.ZoneOptions(0xFF0000,
						it.Points?.Select(ConvertPoint, e => LoggerEx.Log(e, null, "GetCameraIint", 176)).ToArray())
				)
			}, e => Logger.Log(e, "GetCameraIint", 178)).ToDictionary(t => t.id, t => t.source);
			// RuleRegions being null makes the ?. chain yield null, so an empty map is used
			// instead.
			if (zones == null) { zones = new Dictionary<Guid, CameraInit.Sources>(); }

			var lines = model.Tripwares?.Select(it => new
			{
				id = it.Guid,
				source = new CameraInit.Sources("Line", it.Name, new CameraInit.Sources.LineOptions((int)it.Direction, 0xFF,
						it.Points?.Select(ConvertPoint, e => LoggerEx.Log(e, null, "GetCameraIint", 187)).ToArray())
				)
			}, e => Logger.Log(e, "GetCameraIint", 189)).ToDictionary(t => t.id, t => t.source);
			// Same fallback for a null Tripwares list.
			if (lines == null) { lines = new Dictionary<Guid, CameraInit.Sources>(); }

			// Zones and lines are merged under string keys; a Guid used by both a zone and a line
			// makes ToDictionary throw.
			return new CameraInit(chanId.Value, zones.Concat(lines).ToDictionary(i => i.Key.ToString(), i => i.Value));
		}

		private CameraInit.Sources.Point ConvertPoint(PointModel model)
		{
			// Maps X and Y from -1..1 to 0..1 and flips Y: X=-1 gives 0 and X=1 gives 1, while Y=1
			// gives (2-2)/2=0 and Y=-1 gives (2-0)/2=1.
			return new CameraInit.Sources.Point { X = (model.X + 1) / 2, Y = (2 - (model.Y + 1)) / 2 };
		}

		private void PublishChannelsCollection(IVideoChannel[] i)
		{
			_subjChannelsCollection.OnNext(i);
		}

		private IObservable<CameraInit> ObserveCameraInits(IVideoChannel[] chns)
		{
			// Merge interleaves the CameraInit values of all channels, one each time any channel's
			// analytics model changes.
			return chns.Select(ch => ch.ObserveAnalyticsModel.Select(model => GetCameraIint(ch.Id, model),
				e => LoggerEx.Log(e, null, ".ctor", 99))).Merge();
		}
	}
}
