/*
 * Wraps one EventModel as a list item: the constructor copies the model's fields once into
 * read-only display properties, while ChannelName alone keeps changing, fed by the channel-name
 * observable. That subscription lives in _disposables, so Dispose must be called to stop the
 * updates.
 */
using System;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control.VerticalItemsList.Controls;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace PanelRecentEvents.ViewModels;

public class EventViewModel : DependencyObject, IListItem, IDisposable
{
  public static readonly DependencyProperty ChannelNameProperty = PropDpEx.Register("ChannelName");

  private readonly CompositeTrack _disposables;

  public string ChannelName
  {
    get => (string)GetValue(ChannelNameProperty);
    set => SetValue(ChannelNameProperty, value);
  }

  /// <summary>
  /// Any positive age counts as a face event; an age of zero or less means no face data.
  /// </summary>
  public bool IsFaceDetector => FaceAge > 0;

  public EventTypeModels EventTypeModel { get; }

  public bool IsSpeed => EventTypeModel == EventTypeModels.Speed;

  public EventViewModel(EventModel model, AnalyticsModel analytics,
    string snapshotDir, string snapshotName, Id<ICoreChannelConfigModel> chanId, IObservable<bool> obsIsMetric, IObservable<string> channelName)
  {
    _disposables = new CompositeTrack();

    ObserveIsMetric = obsIsMetric;

    // ObserveOnSafe uses the context captured here, so an item built on the UI thread gets its
    // ChannelName writes on that thread, which a dependency property requires.
    SafeEx.Subscribe(channelName.ObserveOnSafe(SynchronizationContext.Current), i => ChannelName = i,
      e => LoggerEx.Log(e), _disposables);

    Model = model;
    
    Analytics = analytics;

    // Turns edge coordinates into position and size, e.g. Left 10, Right 50 gives Width 40;
    // without an object, Frame stays the all-zero default Rect.
    if (model.Object != null)
      Frame = new Rect
      {
        X = model.Object.Rect.Left,
        Y = model.Object.Rect.Top,
        Width = model.Object.Rect.Right - model.Object.Rect.Left,
        Height = model.Object.Rect.Bottom - model.Object.Rect.Top
      };

    ChannelId = chanId;
    EventTime = model.EventTime.ToLocalTime();
    EventType = model.EventType.ToString();
    EventOrigin = model.Origin.ToString();
    EventTypeModel = model.EventType;
    // Sub-origin text is kept only for vehicle events; other origins get an empty string.
    EventSubOrigin = model.Origin == OriginsModels.Vehicle ? model.SubOrigin.ToString() : "";
    FaceGender = model.Gender.ToString();
    FaceAge = model.Age;
    DataDir = snapshotDir;
    SnapshotName = snapshotName;
    EventFrameNum = model.EventFrameId;
    RuleName = model.Rule?.Name ?? "";
    ObjectId = model.Object?.Num.ToString() ?? "";

    // Speed is zero for every event type other than Speed.
    Speed = model.EventType == EventTypeModels.Speed
            ? model.Speed
            : 0;
  }

  public string DataDir { get; }
  public string SnapshotName { get; }

  public int EventFrameNum { get; }

  public string EventType { get; }
  public string EventOrigin { get; }
  public string EventSubOrigin { get; }

  public string FaceGender { get; }
  public int FaceAge { get; }
    
  public double Speed { get; }

  public string RuleName { get; }
    
  public string ObjectId { get; }

  public DateTime EventTime { get; }

  public Id<ICoreChannelConfigModel> ChannelId { get; }
  public string ChannelString => ChannelId.ToString();

  public EventModel Model { get; private set; }

  public AnalyticsModel Analytics { get; }

  public Rect Frame { get; }

  public IObservable<bool> ObserveIsMetric { get; }

  /// <summary>
  /// Ends the channel-name subscription and drops the model reference; the copied properties keep
  /// their values.
  /// </summary>
  public void Dispose()
  {
    _disposables.Dispose();

    Model = null;
  }

  ~EventViewModel()
  {
  }
}
