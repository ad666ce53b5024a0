/*
 * Edits one channel's recording and storage settings as a WPF view model. Start builds four
 * recording-state objects that share encoding, storage and schedule sub-models. It merges their
 * change signals, selection changes, incoming config pairs and the Apply and Cancel commands into
 * one result stream. Each incoming config pair is pushed into the states by FillStates, which also
 * selects the state matching the stored status. Every later change rebuilds a candidate config
 * through CreateConfig and compares it with the stored pair to set HasChanges, Valid and whether
 * Apply can run.
 */
using Ixnotro.Core.Configs;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Reactive;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Configs;
using System.Reactive.Linq;
using System.Threading;
using UtilsWpf;
using UtilsDisposables;
using UtilsCommon;
using System.Collections.Generic;
using System.Linq;
using Player.Results;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
  internal class RecordingSettingsViewModel : DependencyObject
  {
    /// <summary>
    /// Channel id, put into the document link built in Start.
    /// </summary>
    private readonly string _channelId;

    /// <summary>
    /// Last recording config received from the config stream. It is the baseline for HasChanges and
    /// the source of every field the selected state does not edit.
    /// </summary>
    private CoreRecordingConfigModel _currentRecConf;
    /// <summary>
    /// Last storage config received. Only the video archive size is replaced from the UI;
    /// CreateConfig copies the rest from here.
    /// </summary>
    private ChannelStorageConfigModel _currentStorConf;

    private void Match(Player.Pipe.Dialogs.RecordingSettings.Models.Configs done, Unit cancel)
    {
    }

    public static readonly DependencyProperty SelectedStateProperty = PropDpEx.Register("SelectedState");
    public BaseRecordingState SelectedState
    {
      get { return (BaseRecordingState)GetValue(SelectedStateProperty); }
      set { SetValue(SelectedStateProperty, value); }
    }

    public static readonly DependencyProperty HasChangesProperty = PropDpEx.Register("HasChanges");
    public bool HasChanges
    {
      get { return (bool)GetValue(HasChangesProperty); }
      set { SetValue(HasChangesProperty, value); }
    }

    /// <summary>
    /// Defaults to true, unlike the other flags, so the view shows nothing as invalid before the
    /// first check.
    /// </summary>
    public static readonly DependencyProperty ValidProperty = PropDpEx.Register<bool>("Valid", true);
    public bool Valid
    {
      get { return (bool)GetValue(ValidProperty); }
      set { SetValue(ValidProperty, value); }
    }

    public static readonly DependencyProperty PermittedProperty = PropDpEx.Register("Permitted");
    public bool Permitted
    {
      get { return (bool)GetValue(PermittedProperty); }
      set { SetValue(PermittedProperty, value); }
    }

    public static readonly DependencyProperty IsAvailableProperty = PropDpEx.Register("IsAvailable");
    public bool IsAvailable
    {
      get{return(bool)GetValue(IsAvailableProperty);}
      set{SetValue(IsAvailableProperty, value);}
    }


    /// <summary>
    /// Filled once in Start with the no-recording, permanent, scheduled and event states, in that
    /// order.
    /// </summary>
    public ObservableRangeCollection<BaseRecordingState> RecordingStates { get; }

    public SubjectCommand<object> ApplyCommand { get; }
    public IObservableCommand<object> CancelCommand { get; }


    /// <summary>
    /// Apply starts disabled and is enabled only by ChecksChanges once a built config passes
    /// Validate.
    /// </summary>
    public RecordingSettingsViewModel(string channelId)
    {
      _channelId = channelId;

      ApplyCommand = new SubjectCommand<object>();
      ApplyCommand.SetCanExecute(false);
      CancelCommand = new SubjectCommand<object>();

      RecordingStates = new ObservableRangeCollection<BaseRecordingState>();
    }

    public IObservable<Player.Results.RecordingSettingsViewModel.Result> Start(
      IObservable<ConfigsPair<CoreRecordingConfigModel>> observeConfig,
      IObservable<ConfigsPair<ChannelStorageConfigModel>> observeStorageConfig,
      IObservable<int> observePermissions,
      IObservable<string> userChannelID,
      bool useOrigin)
    {
      // Falls back to an empty string when the application resource is missing, so the
      // concatenation below never sees null.
      var baseUri = Application.Current.TryFindResource("OpenLocationsBaseUri")?.ToString() ?? "";
      // Each user channel value yields baseUri + "?ch=" + channel id + "_" + value; for ids "5"
      // and "7" the suffix is "?ch=5_7". StartWith emits the bare base first, so subscribers have
      // a link before any user channel arrives.
      var openDocUri = userChannelID.Select(i => baseUri + "?ch=" + _channelId + "_" + i,
        e => { Loggers.LoggerEx.Log(e); }).StartWith(baseUri);

      var enVm = new EncodingSettingsViewModel();
      var storVm = new StorageSettingsViewModel();
      var scheduleVM = new ScheduleSettingsViewModel();

      var noRec = new NoRecordingState(storVm, observePermissions);
      var perRec = new PermanentRecording(enVm, storVm, observePermissions);
      var schRec = new ScheduledRecording(enVm, scheduleVM, storVm, openDocUri, observePermissions);
      var evRec = new RecordingOnEvents(enVm, scheduleVM, storVm, openDocUri, observePermissions, useOrigin);

      // Any edit inside any state emits here, and each emission re-runs the change check through
      // OnChanged.
      var recStatesSigChanges = new[] { noRec.Start(), perRec.Start(), schRec.Start(), evRec.Start() }.Merge().DoSafe(
        _ => OnChanged(),
        e => Loggers.LoggerEx.Log(e));

      RecordingStates.AddCollection(new BaseRecordingState[] { noRec, perRec, schRec, evRec });

      // Holds the availability stream of the currently selected state. It starts with a constant
      // false, so IsAvailable reads false until a state is selected.
      var subjIsAvailable = new BehaviorSubject<IObservable<bool>>(Observable.Return(false));
      
      // On every selection change this re-checks changes and swaps in the new state's IsAvailable
      // stream.
      var selStateSigChanges = this.FromDependencyProperty<BaseRecordingState>(SelectedStateProperty).DoSafe(it =>
      {
        OnChanged();
        subjIsAvailable.OnNext(SelectedState.IsAvailable);
      }, e => Loggers.LoggerEx.Log(e));
      // Switch drops the previous state's availability subscription when a new one is pushed, so
      // only the selected state drives IsAvailable.
      var selStateAvailableSigChanges = subjIsAvailable.Switch().DoSafe(i => IsAvailable = i, e => Loggers.LoggerEx.Log(e));

      // Pairs whose Current equals Previous under != are dropped. CombineLatest emits only after
      // both config streams have produced a pair, and then on each new pair from either side.
      // Delivery goes to the synchronization context captured when Start runs, so the field and
      // dependency-property writes below happen there.
      var sigInitValueChanges = observeConfig.Where(i => i.Current != i.Previous)
                                            .CombineLatest(observeStorageConfig.Where(i => i.Current != i.Previous),
                                              (r, s) => new { recConfig = r.Current, chanStorConf = s.Current })
                                            .ObserveOnSafe(SynchronizationContext.Current)
                                            .Select(pair =>
                                            {
                                              _currentRecConf = pair.recConfig;
                                              _currentStorConf = pair.chanStorConf;
                                              // Filling the states also sets SelectedState, which
                                              // triggers the selection handler. OnChanged is still
                                              // called here so that HasChanges and Valid are
                                              // recomputed against the new baseline.
                                              FillStates(_currentRecConf, _currentStorConf);
                                              OnChanged();
                                              return Player.Results.RecordingSettingsViewModel.Result.SkipReturn();
                                            }, e => Loggers.LoggerEx.Log(e));
                                            

      var sigApply = ApplyCommand.Select(_ =>
      {
        // Apply disables itself before emitting, so a repeated click gives no second result. Only
        // a later change check re-enables it.
        ApplyCommand.SetCanExecute(false);
        return Player.Results.RecordingSettingsViewModel.Result.ReturnWithDone(CreateConfig(SelectedState, _currentRecConf, _currentStorConf));
        
      }, e => Loggers.LoggerEx.Log(e));

      var sigCancel = CancelCommand.Select(_ => Player.Results.RecordingSettingsViewModel.Result.ReturnWithCancel(Unit.Default)
                                                      , e => Loggers.LoggerEx.Log(e));

      // The change, selection and availability streams are passed in mapped to skip results. Their
      // side effects therefore run only while the caller is subscribed to the returned stream.
      return Player.Results.RecordingSettingsViewModel.Result.Merge(
        recStatesSigChanges.Select(_ => Player.Results.RecordingSettingsViewModel.Result.SkipReturn()),
        selStateAvailableSigChanges.Select(_ => Player.Results.RecordingSettingsViewModel.Result.SkipReturn()),
        selStateSigChanges.Select(_ => Player.Results.RecordingSettingsViewModel.Result.SkipReturn()),
        sigCancel,
        sigInitValueChanges,
        sigApply);

      
    }

    /// <summary>
    /// Builds the config the selected state would produce and compares it with the stored pair.
    /// </summary>
    private void OnChanged()
    {
      var conf = CreateConfig(SelectedState, _currentRecConf, _currentStorConf);
      ChecksChanges(_currentRecConf, _currentStorConf, conf);

    }

    /// <summary>
    /// A null config comes from CreateConfig when SelectedState is null or not one of the four
    /// state types. In that case the flags keep their previous values.
    /// </summary>
    private void ChecksChanges(CoreRecordingConfigModel oldRecConf, ChannelStorageConfigModel oldStorConf, Player.Pipe.Dialogs.RecordingSettings.Models.Configs newConf)
    {
      if (newConf == null)
      {
        Console.WriteLine("new conf == null");
        return;
      }
      // Each half of the new config is compared with the stored one under the types' != operator.
      // A difference in either half sets HasChanges.
      HasChanges = (oldRecConf != newConf.RecConf) || (oldStorConf != newConf.StorConf);
      Valid = Validate(newConf);
      ApplyCommand.SetCanExecute(Valid);
    }

    /// <summary>
    /// Status-specific rules. Bitrate must lie in 100–20000 and fps in 1–40, both inclusive, for
    /// every handled status; for example, bitrate 50 or fps 41 fails. Disabled and any unlisted
    /// status stay valid.
    /// </summary>
    private bool Validate(Player.Pipe.Dialogs.RecordingSettings.Models.Configs conf)
    {
      if (conf == null)
        return false;

      var valid = true;
      switch (conf.RecConf.Status)
      {
        case ERecordingStatuses.Permanent:
          valid = (conf.RecConf.Bitrate >= 100) && conf.RecConf.Bitrate <= 20000;
          valid = valid && (conf.RecConf.Fps >= 1) && conf.RecConf.Fps <= 40;
          break;
        case ERecordingStatuses.OnSchedule:
          valid = (conf.RecConf.Bitrate >= 100) && conf.RecConf.Bitrate <= 20000;
          valid = valid && (conf.RecConf.Fps >= 1) && conf.RecConf.Fps <= 40;
          // At least one weekday must have a non-empty interval.
          valid = valid && conf.RecConf.TimeIntervals.Any(i => i.Interval.Length > 0);
          break;
        case ERecordingStatuses.OnEventsLong:
          valid = (conf.RecConf.Bitrate >= 100) && conf.RecConf.Bitrate <= 20000;
          valid = valid && (conf.RecConf.Fps >= 1) && conf.RecConf.Fps <= 40;
          valid = valid && conf.RecConf.TimeIntervals.Any(i => i.Interval.Length > 0);
          valid = valid && (conf.RecConf.LongEventPairs != null && conf.RecConf.LongEventPairs.Length > 0); 
          break;
        case ERecordingStatuses.OnEventsSingle:
          valid = (conf.RecConf.Bitrate >= 100) && conf.RecConf.Bitrate <= 20000;
          valid = valid && (conf.RecConf.Fps >= 1) && conf.RecConf.Fps <= 40;
          // For single events, the schedule rule applies only when timed recording is on. At least
          // one event type is needed either way.
          if (conf.RecConf.TimedEventsRecording)
          {
            valid = valid && conf.RecConf.TimeIntervals.Any(i => i.Interval.Length > 0);
          }
          valid = valid && (conf.RecConf.SingleEventTypes != null && conf.RecConf.SingleEventTypes.Length > 0);
          break;
      }

      return valid;
    }

    /// <summary>
    /// Pushes a config into every state. Each case selects its state only when the status matches,
    /// so after the loop SelectedState is the state for conf.Status.
    /// </summary>
    private void FillStates(CoreRecordingConfigModel conf, ChannelStorageConfigModel storConf)
    {
      RecordingStates.ForEach(state =>
      {
        switch (state)
        {
          case NoRecordingState noRecM:
            noRecM.StorageModel.ArchiveSize = storConf.VideoArchiveSize;
            noRecM.StorageModel.ChunkSize = conf.ChunkSize;
            if (conf.Status == ERecordingStatuses.Disabled) SelectedState = state;
            break;

          case PermanentRecording perRecM:
            perRecM.EncodingModel.Bitrate = conf.Bitrate;
            perRecM.EncodingModel.Fps = conf.Fps;
            if (conf.Status == ERecordingStatuses.Permanent) SelectedState = state;
            break;

          case ScheduledRecording schRecM:
            // Inner join by Day: a weekday with no entry in the config keeps its current slots.
            // Each slot of a matched day is enabled exactly when its From value appears in that
            // day's interval array.
            schRecM.ScheduleModel.DaysCollection.Join(conf.TimeIntervals, s => s.Day, i => i.Day, (s, i) => new { vmodel = s, cmodel = i }).ForEach(it =>
            {
              it.vmodel.EnabledTime.ForEach(i => i.Enabled = it.cmodel.Interval.Any(ci => ci == i.From));
            }, e => Loggers.LoggerEx.Log(e));
            if (conf.Status == ERecordingStatuses.OnSchedule) SelectedState = state;
            break;

          case RecordingOnEvents recOnEv:
            // Single and long modes are exclusive. Any status other than OnEventsLong, including
            // non-event statuses, fills the single-event list.
            recOnEv.IsSingleEvents = conf.Status == ERecordingStatuses.OnEventsSingle;
            recOnEv.IsLongEvents = !recOnEv.IsSingleEvents;
            if (conf.Status == ERecordingStatuses.OnEventsLong)
              recOnEv.UpdateLongEventTypes(conf.LongEventPairs);
            else
              recOnEv.UpdateSingleEventTypes(conf.SingleEventTypes);
            recOnEv.UseTimedEvents = conf.TimedEventsRecording;
            // A null origin list turns every origin flag on. A non-empty list turns on only the
            // origins it contains.
            recOnEv.OriginPedestrian = conf.Origin?.Any(i => i == OriginsModels.Pedestrian) ?? true;
            recOnEv.OriginVehicle = conf.Origin?.Any(i => i == OriginsModels.Vehicle) ?? true;
            recOnEv.OriginUnknown = conf.Origin?.Any(i => i == OriginsModels.Unknown) ?? true;
            recOnEv.OriginFace = conf.Origin?.Any(i => i == OriginsModels.Face) ?? true;
            recOnEv.NewRecordingOnSingleEvent = conf.NewRecordOnSingleEvent;

            if (conf.Status == ERecordingStatuses.OnEventsLong || conf.Status == ERecordingStatuses.OnEventsSingle)
              SelectedState = state;

            break;
        }
      }, e => Loggers.LoggerEx.Log(e));
    }

    /// <summary>
    /// Dispatches on the runtime state type; null and unknown types return null. Every overload
    /// reads both initial configs, so they must be set first.
    /// </summary>
    private Player.Pipe.Dialogs.RecordingSettings.Models.Configs CreateConfig(BaseRecordingState data, CoreRecordingConfigModel initial, ChannelStorageConfigModel storinitial)
    {
      switch (data)
      {       
        case NoRecordingState m: return CreateConfig(m, initial, storinitial);
        case PermanentRecording m: return CreateConfig(m, initial, storinitial);
        case ScheduledRecording m: return CreateConfig(m, initial, storinitial);
        case RecordingOnEvents m: return CreateConfig(m, initial, storinitial);
        default: return null;
      }
    }

    /// <summary>
    /// Status becomes Disabled. Bitrate, fps, schedule and event fields are copied unchanged from
    /// the initial config; only the chunk size and video archive size come from the storage
    /// sub-model.
    /// </summary>
    private Player.Pipe.Dialogs.RecordingSettings.Models.Configs CreateConfig(NoRecordingState data, CoreRecordingConfigModel initial, ChannelStorageConfigModel storinitial)
    {
      return new Player.Pipe.Dialogs.RecordingSettings.Models.Configs(
        new CoreRecordingConfigModel(
          initial.FileFormat,
          initial.SingleEventTypes.ToArray(),
          initial.LongEventPairs.ToArray(),
          ERecordingStatuses.Disabled,
          initial.TimeIntervals.ToArray(),
          initial.Origin,
          initial.NewRecordOnSingleEvent,
          initial.TimedEventsRecording, initial.Bitrate,
          initial.Fps,
          data.StorageModel.ChunkSize
        ),
        new ChannelStorageConfigModel(data.StorageModel.ArchiveSize,
          storinitial.SnapshotArchiveSize,
          storinitial.EventsTypesToStore,
          storinitial.VideoArchivePath,
          storinitial.SnapshotsArchivePath,
          storinitial.RemoveMediaOnDelete));
    }

    /// <summary>
    /// Status becomes Permanent, with bitrate and fps taken from the state and the schedule and
    /// events copied from the initial config.
    /// </summary>
    private Player.Pipe.Dialogs.RecordingSettings.Models.Configs CreateConfig(PermanentRecording data, CoreRecordingConfigModel initial, ChannelStorageConfigModel storinitial)
    {
      return new Player.Pipe.Dialogs.RecordingSettings.Models.Configs(
        new CoreRecordingConfigModel(
          initial.FileFormat,
          initial.SingleEventTypes.ToArray(),
          initial.LongEventPairs.ToArray(),
          ERecordingStatuses.Permanent,
          initial.TimeIntervals.ToArray(),
          initial.Origin,
          initial.NewRecordOnSingleEvent,
          initial.TimedEventsRecording, data.Bitrate,
          data.Fps,
          data.StorageModel.ChunkSize
        ),
        new ChannelStorageConfigModel(data.StorageModel.ArchiveSize,
          storinitial.SnapshotArchiveSize,
          storinitial.EventsTypesToStore,
          storinitial.VideoArchivePath,
          storinitial.SnapshotsArchivePath,
          storinitial.RemoveMediaOnDelete));
    }
    
    /// <summary>
    /// Rebuilds the weekly schedule from the view. Each day's interval lists the From values of its
    /// enabled slots in view order, so slots A, B, C with A and C enabled give [A.From, C.From].
    /// </summary>
    private Player.Pipe.Dialogs.RecordingSettings.Models.Configs CreateConfig(ScheduledRecording data, CoreRecordingConfigModel initial, ChannelStorageConfigModel storinitial)
    {
      return new Player.Pipe.Dialogs.RecordingSettings.Models.Configs(
        new CoreRecordingConfigModel(
          initial.FileFormat,
          initial.SingleEventTypes.ToArray(),
          initial.LongEventPairs.ToArray(),
          ERecordingStatuses.OnSchedule,
          data.ScheduleModel.DaysCollection.Select(it => new WeekDayInterval
          {
            Day = it.Day,
            Interval = it.EnabledTime.Where(i => i.Enabled).Select(i => i.From).ToArray(),
          }).ToArray(),
          initial.Origin,
          initial.NewRecordOnSingleEvent,
          initial.TimedEventsRecording, data.Bitrate,
          data.Fps,
          data.StorageModel.ChunkSize
        ),
        new ChannelStorageConfigModel(data.StorageModel.ArchiveSize,
          storinitial.SnapshotArchiveSize,
          storinitial.EventsTypesToStore,
          storinitial.VideoArchivePath,
          storinitial.SnapshotsArchivePath,
          storinitial.RemoveMediaOnDelete));
    }

    /// <summary>
    /// Only the list for the active mode is filled; the other becomes an empty array, so switching
    /// modes discards the inactive list on apply. The schedule is rebuilt even in single mode.
    /// </summary>
    private Player.Pipe.Dialogs.RecordingSettings.Models.Configs CreateConfig(RecordingOnEvents data, CoreRecordingConfigModel initial, ChannelStorageConfigModel storinitial)
    {
      var status = data.IsSingleEvents ? ERecordingStatuses.OnEventsSingle : ERecordingStatuses.OnEventsLong;

      var getSingleEvents = data.IsSingleEvents
                            ? data.SingleEventTypes.Where(i => i.Enabled).Select(i => i.Type).ToArray()
                            : new EventTypeModels[0];
      var getLongEvents = data.IsSingleEvents
                          ? new LongEventPair[0]
                          : data.LongEventTypes.Where(i => i.Enabled).Select(i => new LongEventPair
                          {
                            Start = i.StartType,
                            Stop = i.StopType,
                          }).ToArray();

      // Origins are written in a fixed order: Unknown, Pedestrian, Vehicle, Face. With every flag
      // off the array is empty, and FillStates reads an empty array back as all flags off, not as
      // the all-on null case.
      var origins = new List<OriginsModels>();
      if (data.OriginUnknown)
        origins.Add(OriginsModels.Unknown);
      if (data.OriginPedestrian)
        origins.Add(OriginsModels.Pedestrian);
      if (data.OriginVehicle)
        origins.Add(OriginsModels.Vehicle);
      if (data.OriginFace)
        origins.Add(OriginsModels.Face);

      return new Player.Pipe.Dialogs.RecordingSettings.Models.Configs(
        new CoreRecordingConfigModel(
          initial.FileFormat,
          getSingleEvents,
          getLongEvents,
          status,
          data.ScheduleModel.DaysCollection.Select(it => new WeekDayInterval
          {
            Day = it.Day,
            Interval = it.EnabledTime.Where(i => i.Enabled).Select(i => i.From).ToArray(),
          }).ToArray(),
          origins.ToArray(),
          data.NewRecordingOnSingleEvent,
          data.UseTimedEvents,
          data.Bitrate,
          data.Fps,
          data.StorageModel.ChunkSize
        ),
        new ChannelStorageConfigModel(data.StorageModel.ArchiveSize,
          storinitial.SnapshotArchiveSize,
          storinitial.EventsTypesToStore,
          storinitial.VideoArchivePath,
          storinitial.SnapshotsArchivePath,
          storinitial.RemoveMediaOnDelete));
    }
  }
}
