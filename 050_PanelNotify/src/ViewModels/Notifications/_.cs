/*
 * Builds and maintains the view models behind notification entries. Create takes a notification
 * model and, through run-time overload choice, constructs the matching subclass, which copies the
 * model's values into bindable properties. The owner then calls Update with a newer model of the
 * same kind, UpdatePermissions when permissions change, and Dispose to end any channel-name
 * subscription. The three wrong-preset view models share one logic: they show the channel's name
 * and follow renames from the engine, list report links built by LinkModel, and offer a command
 * that opens the channel's analytics profile settings.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using Loggers;
using Microsoft.Expression.Interactivity.Core;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using static NotificationService.Contract.NotifyModel;

namespace PanelNotify.ViewModels.Notifications
{
  #region base

  /// <summary>
  /// Base of every notification view model: it keeps the notification id, the last permission array
  /// and the ShowChangeSettings flag, and holds the factory. Deriving from DependencyObject ties it
  /// to the thread that created it, so its dependency properties must be set on that thread.
  /// </summary>
  public abstract class NotificationViewModel : DependencyObject, IDisposable
  {
    #region depProps

    public static readonly DependencyProperty ShowChangeSettingsProperty = PropDpEx.Register(nameof(ShowChangeSettings));

    #endregion

    /// <summary>
    /// Fixed at construction; Update never changes it.
    /// </summary>
    public Id<NotifyModel> Id { get; }

    /// <summary>
    /// Only the wrong-preset subclasses set this, in their UpdatePermissions.
    /// </summary>
    public bool ShowChangeSettings
    {
      get { return (bool)GetValue(ShowChangeSettingsProperty); }
      set { SetValue(ShowChangeSettingsProperty, value); }
    }

    /// <summary>
    /// Called with a newer model for the same notification; each subclass casts it to its own model
    /// type.
    /// </summary>
    public abstract void Update(NotifyModel model);

    public NotificationViewModel(Id<NotifyModel> id)
    {
      Id = id;
    }

    #region methods

    /// <summary>
    /// Every subclass constructor fills this by calling UpdatePermissions before it returns.
    /// </summary>
    protected LocationPermissionFlags[] Permissions { get; private set; }

    public virtual void UpdatePermissions(LocationPermissionFlags[] permissions)
    {
      Permissions = permissions;
    }

    /// <summary>
    /// The cast to object binds the call to the dispatching overload, which then picks the overload
    /// for the model's run-time type. The caller gets a new view model and is responsible for
    /// disposing it.
    /// </summary>
    internal static NotificationViewModel Create(NotifyModel i, ILorvetiaEngine engine,
      LocationPermissionFlags[] permissions)
    {
      return CreateInternal((object)i, engine, permissions);
    }

    private static NotificationViewModel CreateInternal(object model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
    {
      // The dynamic cast moves overload choice to run time, so the overload for the model's real
      // type is the one called. A model type with no overload binds to this method again and
      // recurses until the stack overflows.
      return CreateInternal((dynamic)model, engine, permissions);
    }

    #endregion

    #region binding

    /// <summary>
    /// Each overload below maps one model type to its view model. A new notification kind needs its
    /// own overload here, or the dispatching method recurses as described there.
    /// </summary>
    private static NotificationViewModel CreateInternal(WrongPresetAiModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
    {
      return new WrongPresetAiNotifyViewModel(model, engine, permissions);
    }

    private static NotificationViewModel CreateInternal(WrongPresetAiOverheadModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
    {
      return new WrongPresetAiOverheadNotifyViewModel(model, engine, permissions);
    }

    private static NotificationViewModel CreateInternal(WrongPresetFaceModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
    {
      return new WrongPresetFaceNotifyViewModel(model, engine, permissions);
    }

    private static NotificationViewModel CreateInternal(MissingMediaPackNotifyModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
    {
      return new MissingMediaPackNotifyViewModel(model, engine, permissions);
    }

    private static NotificationViewModel CreateInternal(RemoveDataNotifyModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
    {
      return new RemoveDataNotifyViewModel(model, engine, permissions);
    }

    private static NotificationViewModel CreateInternal(ChannelRecordingNotifyModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
    {
      return new ChannelRecordingNotifyViewModel(model, engine, permissions);
    }

    private static NotificationViewModel CreateInternal(InvalidTimeNotifyModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
    {
      return new InvalidTimeNotifyViewModel(model, engine, permissions);
    }

    private static NotificationViewModel CreateInternal(DuplicateNotifyModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
    {
      return new DuplicateNotifyViewModel(model, engine, permissions);
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// This does nothing; the subclasses override it with their own cleanup, which a call through
    /// this base type or through IDisposable reaches.
    /// </summary>
    public virtual void Dispose() { }

    #endregion
  }

  #endregion

  #region cloud

  /// <summary>
  /// Shows the progress of a data removal. Total is fixed at construction, while Progress and
  /// Percent follow each Update.
  /// </summary>
  public class RemoveDataNotifyViewModel : NotificationViewModel
  {
    #region depProps

    public static readonly DependencyProperty TotalProperty = PropDpEx.Register(nameof(Total));
    public static readonly DependencyProperty ProgressProperty = PropDpEx.Register(nameof(Progress));
    public static readonly DependencyProperty PercentProperty = PropDpEx.Register(nameof(Percent));

    #endregion

    public int Total
    {
      get { return (int)GetValue(TotalProperty); }
      set { SetValue(TotalProperty, value); }
    }

    public int Progress
    {
      get { return (int)GetValue(ProgressProperty); }
      set { SetValue(ProgressProperty, value); }
    }

    /// <summary>
    /// Whole-number percentage that UpdateData derives from Progress and Total. It is not clamped,
    /// so a Progress above Total gives a value over 100.
    /// </summary>
    public int Percent
    {
      get { return (int)GetValue(PercentProperty); }
      set { SetValue(PercentProperty, value); }
    }

    public RemoveDataNotifyViewModel(RemoveDataNotifyModel model, ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
      : base(model.Id)
    {
      // Total must be set before UpdateData, because UpdateData divides by it.
      Total = model.Total;
      UpdateData(model.Progress);
      UpdatePermissions(permissions);
    }

    public override void UpdatePermissions(LocationPermissionFlags[] permissions)
    {
      base.UpdatePermissions(permissions);
    }

    private void UpdateData(int progress)
    {
      Progress = progress;
      // Truncating integer percentage; a Total of zero gives 0 instead of dividing by zero.
      // Example: progress 50 of Total 200 gives 50.0 / 200 * 100 = 25, and progress 1 of 3 gives
      // 33.33, truncated to 33.
      int p = Total == 0 ? 0 : (int)((double)progress / Total * 100);

      Percent = p;
    }

    #region NotificationViewModel

    /// <summary>
    /// Only Progress is refreshed; Total keeps its constructor value. A model of another type makes
    /// the as-cast null, the resulting exception is caught and logged, and the shown values stay as
    /// they were.
    /// </summary>
    public override void Update(NotifyModel model)
    {
      try
      {
        UpdateData((model as RemoveDataNotifyModel).Progress);
      }
      catch (Exception e)
      {
        LoggerEx.Log(e);
      }
    }

    #endregion

    #region IDisposable

    public new void Dispose()
    {
      base.Dispose();
    }

    #endregion
  }

  #endregion

  #region report

  /// <summary>
  /// Pairs a report number with its link, built from the CloudBaseUri application resource.
  /// Example: number 42 gives the link resource-value/report/42/edit.
  /// </summary>
  public class LinkModel
  {
    public string Link { get; }
    public string Number { get; }

    public LinkModel(string number)
    {
      // This needs a running WPF Application. TryFindResource returns null for a missing key, and
      // null interpolates as nothing, so the link then starts at /report/.
      object server =
        Application.Current.TryFindResource("CloudBaseUri");

      Link = $"{server}/report/{number}/edit";
      Number = number;
    }
  }

  /// <summary>
  /// Notification for a wrong preset on one video channel: it shows the channel name, the report
  /// links and, when permitted, a button that changes the channel's analytics profile settings.
  /// </summary>
  public class WrongPresetAiNotifyViewModel : NotificationViewModel
  {
    private readonly CompositeTrack _disposables = new CompositeTrack();

    #region dependency properties

    public static readonly DependencyProperty ChannelNameProperty =
      PropDpEx.Register(nameof(ChannelName));

    #endregion

    /// <summary>
    /// Copied once from the model's SupportAi; Update does not change it.
    /// </summary>
    public bool ShowButton { get; }

    #region public properties

    public string ChannelName
    {
      get { return (string)GetValue(ChannelNameProperty); }
      set { SetValue(ChannelNameProperty, value); }
    }

    public ICommand ChangeSettingsCommand { get; }

    /// <summary>
    /// Update refills this collection in place, so bound views keep the same instance.
    /// </summary>
    public ObservableRangeCollection<LinkModel> Links { get; }

    #endregion

    #region constructor

    public WrongPresetAiNotifyViewModel(WrongPresetNotifyModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
      : base(model.Id)
    {
      Loggers.LoggerEx.Log(
        $"WRONG PRESEN VIEW MODEL. Supports AI: {model.SupportAi}");

      ShowButton = model.SupportAi;
      // The raw channel id is shown until a name arrives from the subscription below.
      ChannelName = model?.ChanId;

      // The engine may return null for an id it does not know. The name then stays as the id, and
      // the settings command does nothing.
      var chan = engine.GetVideoChannel(
        Id<ICoreChannelConfigModel>.NewId(model.ChanId));

      var videoChannel = chan;
      if (videoChannel != null)
      {
        // ObserveOnSafe is given the constructing thread's SynchronizationContext; that thread
        // owns this DependencyObject, whose setters reject other threads. Errors are only logged,
        // and the subscription is registered with _disposables so that Dispose ends it.
        videoChannel.ObserveName.ObserveOnSafe(SynchronizationContext.Current)
          .Subscribe(it => ChannelName = it, e => LoggerEx.Log(e), _disposables);
      }

      // A null Reports list gives an empty Links collection, here and in Update.
      var links = model?.Reports?.Select(it => new LinkModel(it.ToString()));
      links = links ?? Enumerable.Empty<LinkModel>();

      Links = new ObservableRangeCollection<LinkModel>(links);

      // The command captures chan, so it always targets the channel looked up at construction.
      ChangeSettingsCommand = new ActionCommand(() => chan?.RequestChannelSettings(0, SettingsType.AnalyticsProfiles));
      
      // Runs last so that ShowChangeSettings reflects the initial permissions.
      UpdatePermissions(permissions);
    }

    public override void UpdatePermissions(LocationPermissionFlags[] permissions)
    {
      base.UpdatePermissions(permissions);

      // Button visibility depends only on the WrongPresetAi flag; a null array makes Contains
      // throw.
      ShowChangeSettings = permissions.Contains(LocationPermissionFlags.WrongPresetAi);
    }

    #endregion

    #region NotificationViewModel

    /// <summary>
    /// Replaces all links with those of the new model; ChannelName and ShowButton keep their
    /// values. A model that is not a WrongPresetNotifyModel, or has no Reports, leaves Links empty.
    /// </summary>
    public override void Update(NotifyModel m)
    {
      var model = m as WrongPresetNotifyModel;

      Links.Clear();
      Links.AddCollection(model?.Reports?.Select(it => new LinkModel(it.ToString())).ToArray() ?? new LinkModel[0]);
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// Ends the channel-name subscription, so the engine's channel no longer updates this view
    /// model.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
      _disposables.Dispose();
    }

    #endregion
  }

  /// <summary>
  /// Same behaviour as WrongPresetAiNotifyViewModel.
  /// </summary>
  public class WrongPresetAiOverheadNotifyViewModel : NotificationViewModel
  {
    private readonly CompositeTrack _disposables = new CompositeTrack();

    #region depProps

    public static readonly DependencyProperty ChannelNameProperty =
      PropDpEx.Register(nameof(ChannelName));

    #endregion

    public bool ShowButton { get; }

    #region public properties

    public string ChannelName
    {
      get { return (string)GetValue(ChannelNameProperty); }
      set { SetValue(ChannelNameProperty, value); }
    }

    public ICommand ChangeSettingsCommand { get; }

    public ObservableRangeCollection<LinkModel> Links { get; }

    #endregion

    #region constructors

    /// <summary>
    /// Takes the same steps in the same order as the WrongPresetAiNotifyViewModel constructor,
    /// including setting permissions last.
    /// </summary>
    public WrongPresetAiOverheadNotifyViewModel(WrongPresetNotifyModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
      : base(model.Id)
    {
      Loggers.LoggerEx.Log(
        $"WRONG PRESEN VIEW MODEL. Supports AI: {model.SupportAi}");

      ShowButton = model.SupportAi;
      ChannelName = model?.ChanId;

      var chan =
        engine.GetVideoChannel(Id<ICoreChannelConfigModel>.NewId(model.ChanId));
      var videoChannel = chan;
      if (videoChannel != null)
      {
        videoChannel.ObserveName.ObserveOnSafe(SynchronizationContext.Current)
          .Subscribe(it => ChannelName = it, e => LoggerEx.Log(e), _disposables);
      }

      var links = model?.Reports?.Select(it => new LinkModel(it.ToString()));
      links = links ?? Enumerable.Empty<LinkModel>();

      Links = new ObservableRangeCollection<LinkModel>(links);

      ChangeSettingsCommand = new ActionCommand(() => chan?.RequestChannelSettings(0, SettingsType.AnalyticsProfiles));

      UpdatePermissions(permissions);
    }

    public override void UpdatePermissions(LocationPermissionFlags[] permissions)
    {
      base.UpdatePermissions(permissions);

      // Checks the same WrongPresetAi flag as the other wrong-preset view models.
      ShowChangeSettings = permissions.Contains(LocationPermissionFlags.WrongPresetAi);
    }

    #endregion

    #region NotificationViewModel

    public override void Update(NotifyModel m)
    {
      var model = m as WrongPresetNotifyModel;

      Links.Clear();
      Links.AddCollection(model?.Reports?.Select(it => new LinkModel(it.ToString())).ToArray() ?? new LinkModel[0]);
    }

    #endregion

    #region IDisposable

    public override void Dispose()
    {
      base.Dispose();
      _disposables.Dispose();
    }

    #endregion
  }

  /// <summary>
  /// Face-preset variant with the same logic as the other two wrong-preset view models, including
  /// the WrongPresetAi permission check and ShowButton taken from SupportAi.
  /// </summary>
  public class WrongPresetFaceNotifyViewModel : NotificationViewModel
  {
    private readonly CompositeTrack _disposables = new CompositeTrack();

    #region depProps

    public static readonly DependencyProperty ChannelNameProperty =
      PropDpEx.Register(nameof(ChannelName));

    #endregion

    public bool ShowButton { get; }

    #region public properties

    public string ChannelName
    {
      get { return (string)GetValue(ChannelNameProperty); }
      set { SetValue(ChannelNameProperty, value); }
    }

    public ICommand ChangeSettingsCommand { get; }

    public ObservableRangeCollection<LinkModel> Links { get; }

    #endregion

    #region constructors

    public WrongPresetFaceNotifyViewModel(WrongPresetNotifyModel model,
      ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
      : base(model.Id)
    {
      Loggers.LoggerEx.Log(
        $"WRONG PRESEN VIEW MODEL. Supports AI: {model.SupportAi}");

      ShowButton = model.SupportAi;
      ChannelName = model?.ChanId;

      var chan =
        engine.GetVideoChannel(Id<ICoreChannelConfigModel>.NewId(model.ChanId));
      
      var videoChannel = chan;
      if (videoChannel != null)
      {
        // As in the AI variants, name updates use the constructing thread's context, and the
        // subscription stays in _disposables until Dispose.
        videoChannel.ObserveName.ObserveOnSafe(SynchronizationContext.Current)
          .Subscribe(it => ChannelName = it, e => LoggerEx.Log(e), _disposables);
      }

      var links = model?.Reports?.Select(it => new LinkModel(it.ToString()));
      links = links ?? Enumerable.Empty<LinkModel>();

      Links = new ObservableRangeCollection<LinkModel>(links);

      ChangeSettingsCommand = new ActionCommand(() => chan?.RequestChannelSettings(0, SettingsType.AnalyticsProfiles));

      UpdatePermissions(permissions);
    }

    public override void UpdatePermissions(LocationPermissionFlags[] permissions)
    {
      base.UpdatePermissions(permissions);

      ShowChangeSettings = permissions.Contains(LocationPermissionFlags.WrongPresetAi);
    }

    #endregion

    #region NotificationViewModel

    public override void Update(NotifyModel m)
    {
      var model = m as WrongPresetNotifyModel;

      Links.Clear();
      // Rebuilds Links from the new model's Reports; Links ends up empty when the model is of
      // another type or has no Reports.
      Links.AddCollection(model?.Reports?.Select(it => new LinkModel(it.ToString())).ToArray() ?? new LinkModel[0]);
    }

    #endregion

    #region IDisposable

    public override void Dispose()
    {
      base.Dispose();
      _disposables.Dispose();
    }

    #endregion
  }

  #endregion
}
