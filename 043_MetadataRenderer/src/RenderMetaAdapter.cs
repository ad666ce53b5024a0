/*
 * Turns analytics metadata from archive playback, snapshots, alarm events and live frames into
 * RenderModel instances that group zones, lines, speed wires, trajectories, frames and texts for
 * drawing. The archive path filters objects and rules by a playback time in milliseconds, and the
 * snapshot path rescales coordinates from -1..1 into 0..1. The two Convert overloads share
 * GetObject and GetRules to build object and rule shapes. Each per-item conversion goes through
 * SafeSelect with a handler that logs errors via LoggerEx. Captions come from a CaptionsMap
 * created per adapter and an optional IFaceAnnotate taken from the service resources.
 */
namespace MetadataRenderer
{
  using System;
  using System.Linq;
  using System.Windows;
  using BrandContract;
  using Ixnotro.Common.Models;
  using Loggers;
  using global::MetadataRenderer.Models;
  using UtilsDisposables;
  using VAnalytics.Types;

  public class RenderMetaAdapter
  {
    /// <summary>
    /// Maps sub-origin and gender names to captions for a given culture; GetObject uses it to build
    /// the frame labels.
    /// </summary>
    private CaptionsMap _captionMap;

    /// <summary>
    /// Resolved once in the constructor and allowed to be null; GetObject then falls back to the
    /// plain gender caption.
    /// </summary>
    private readonly IFaceAnnotate _faceAnnotate;

    /// <summary>
    /// Maps the snapshot range -1..1 to 0..1: -1 gives 0, 0 gives 0.5 and 1 gives 1.
    /// </summary>
    private double X(double x) => (x + 1) / 2;

    /// <summary>
    /// Same mapping with the axis flipped: y = 1 gives 0 and y = -1 gives 1.
    /// </summary>
    private double Y(double y) => 1 - ((y + 1) / 2);

    public RenderMetaAdapter(IServiceResources serviceResources)
    {
      this._captionMap = new CaptionsMap();
      this._faceAnnotate = serviceResources.GetSpecificInstance<IFaceAnnotate>();
    }

    /// <summary>
    /// An object or rule is drawn only when Appear &lt; ms &lt; Disappear, both strict, so nothing
    /// shows at exactly Appear or Disappear. A null meta yields an empty model.
    /// </summary>
    public RenderModel ConvertArchive(
      ArchiveMetadata meta,
      double ms)
    {
      var visibleObjects = meta == null ? null : meta.Objects?.Where(i => i.Appear < ms && i.Disappear > ms).ToArray();
      RendererRectModel[] frames = (visibleObjects == null ? null : visibleObjects.SafeSelect(it =>
      {
        // Picks the latest timeline entry that started before ms. TakeWhile stops at the first
        // later entry, so the timeline must be ordered by FromStart. Objects with no such entry
        // yield null and are dropped by the following Where.
        return it.ObjectsTimeline != null ? it.ObjectsTimeline.TakeWhile(i => i.FromStart < ms).LastOrDefault() : null;
      }, e => Loggers.LoggerEx.Log(e)).Where(i => i != null)
      .SafeSelect(obj =>
      {
        Position position = new Position(obj.Rect.Left, obj.Rect.Top);
        Position bottomRight = new Position(obj.Rect.Right, obj.Rect.Bottom);
        // Size comes from the corners: Left 10, Top 20, Right 50 and Bottom 80 give a width of 40
        // and a height of 60.
        Dimension dimension = new Dimension(bottomRight.X - position.X, bottomRight.Y - position.Y);
        return new RendererRectModel(obj.Name ?? "", RenderLevels.Alarm, RenderTypes.ObjectFrame, position, dimension);
      }, e => Loggers.LoggerEx.Log(e)))?.ToArray() ?? new RendererRectModel[0];
      RendererPathModel[] trajectories = (visibleObjects == null ? null : visibleObjects.Where(i => i.ObjectsTimeline?.Length > 0))
        ?.SafeSelect(it =>
        {
          // The trajectory is the midpoints of every timeline rect up to ms, and the first
          // midpoint also serves as the path start.
          Position[] points = it.ObjectsTimeline.TakeWhile(i => i.FromStart < ms).Select(p => new Position(p.Rect.MidX, p.Rect.MidY)).ToArray();
          return new RendererPathModel("", RenderLevels.Alarm, RenderTypes.ObjectTrajectory, points[0], points, false);
        }, e => Loggers.LoggerEx.Log(e))
        .ToArray() ?? new RendererPathModel[0];
      ArchiveRule[] rules = meta == null ? null : meta.Rules;
      RendererPathModel[] zones = (rules != null ? rules.Where(i => i.Appear < ms && i.Disappear > ms).ToArray() : null)
        ?.SafeSelect(i =>
        {
          Position[] points = (i.RuleTimeline.Region.Points.Select(item => new Position(item.Left, item.Top))).ToArray();
          // A zone is closed unless its region is marked as a path. Rule zones use the Info level,
          // while archive objects use Alarm.
          return new RendererPathModel(i.Name, RenderLevels.Info, RenderTypes.RuleZone, points[0], points, !i.RuleTimeline.Region.IsPath);
        }, e => Loggers.LoggerEx.Log(e))
        .ToArray() ?? new RendererPathModel[0];
      return new RenderModel(PresetTypes.VaPreset, zones, new RendererLineModel[0], new RendererSpeedModel[0], trajectories, frames, new RendererTextModel[0]);
    }

    /// <summary>
    /// Snapshot coordinates pass through X and Y before drawing, and no objects or texts are
    /// produced.
    /// </summary>
    public RenderModel ConvertSnapshot(
      AnalyticsModel model)
    {
      RendererPathModel[] regions = model.RuleRegions
        ?.SafeSelect(renderer =>
        {
          // A region without points becomes a single default position, so it still produces one
          // path entry.
          Position[] points = (renderer.Points?.Select(i => new Position(X(i.X), Y(i.Y))).ToArray() ?? new Position[1]);
          Position position = points.FirstOrDefault();
          Position[] rest = points.Skip(1).ToArray();
          return new RendererPathModel("", RenderLevels.Snapshot, RenderTypes.RuleZone, position, rest, true);
        }, e => Loggers.LoggerEx.Log(e))
        .ToArray();
      RendererPathModel[] zones = regions ?? new RendererPathModel[0];
      TripWireModel[] tripWires = model.TripWires;
      // Each trip wire uses only its first two points as the line ends.
      RendererLineModel[] lines = (tripWires != null ? tripWires.SafeSelect(it => new RendererLineModel("", RenderLevels.Snapshot, RenderTypes.RuleLine, new Position(X(it.Points[0].X), Y(it.Points[0].Y)), new Position(X(it.Points[1].X), Y(it.Points[1].Y))), e => Loggers.LoggerEx.Log(e)) : null)?.ToArray() ?? new RendererLineModel[0];
      SpeedWireModel[] speedWires = model.SpeedWires;
      // One speed wire can expand to several models; only RendererSpeedModel items are kept and
      // flattened.
      RendererSpeedModel[] speeds = (speedWires != null ? speedWires.SafeSelect(sw => RenderSpeedAdapter.Convert(sw, 0, 0, RenderLevels.Snapshot, false, false).OfType<RendererSpeedModel>().ToArray(), e => Loggers.LoggerEx.Log(e)).SelectMany(i => i) : null)?.ToArray() ?? new RendererSpeedModel[0];
      return new RenderModel((PresetTypes?)model.PresetType, zones, lines, speeds, new RendererPathModel[0], new RendererRectModel[0], new RendererTextModel[0]);
    }

    /// <summary>
    /// Builds the alarm overlay for one event: the object frame and trajectory, the triggering
    /// rule, and two text lines, the localized event description followed by the local time.
    /// </summary>
    public RenderModel Convert(
      EventModel model,
      AnalyticsModel analytics,
      string localTime,
      bool useCounter,
      string culture)
    {
      string timeText = localTime;
      BaseModel[] objects = this.GetObject(model.Object, RenderLevels.Alarm, culture);
      BaseModel[] rules = this.GetRules(model.Rule, analytics, RenderLevels.Alarm, useCounter);
      // The resource key is EventsTipDetails_ plus the event type; if the resource is missing, the
      // key itself is shown.
      string localized = this.GetLocalized("EventsTipDetails_" + model.EventType);
      RendererTextModel[] texts = new RendererTextModel[]
      {
        new RendererTextModel(localized, RenderLevels.Alarm, RenderTypes.Text),
        new RendererTextModel(timeText, RenderLevels.Warning, RenderTypes.Text)
      };
      PresetTypes? presetType = analytics?.PresetType;
      // GetRules and GetObject return mixed BaseModel arrays, which are split here by concrete
      // type into the RenderModel slots.
      RendererPathModel[] paths = rules.OfType<RendererPathModel>().ToArray();
      RendererLineModel[] lines = rules.OfType<RendererLineModel>().ToArray();
      RendererSpeedModel[] speeds = rules.OfType<RendererSpeedModel>().ToArray();
      RendererPathModel[] objectPaths = objects.OfType<RendererPathModel>().ToArray();
      RendererRectModel[] rects = objects.OfType<RendererRectModel>().ToArray();
      return new RenderModel(presetType, paths, lines, speeds, objectPaths, rects, texts);
    }

    private BaseModel[] GetObject(
      ObjectModel meta,
      RenderLevels level,
      string culture)
    {
      if (meta == null)
        return new BaseModel[0];
      // Only vehicles (by their sub-origin) and faces get a caption; all other origins get an empty label.
      string text = meta.Origin == OriginsModels.Vehicle ? this._captionMap.GetCaption(meta.SubOrigin.ToString(), culture) : "";
      if (meta.Origin == OriginsModels.Face)
      {
        string caption = this._captionMap.GetCaption(meta.Gender.ToString(), culture);
        // A face caption adds the age and both probes with two decimals: age 30 with probes 0.456
        // and 0.1 gives 30 [0.46:0.10] in a culture that uses a dot separator. A null annotator or
        // a null result keeps the gender caption.
        text = this._faceAnnotate?.GetCaption(caption, $"{meta.Age} [{meta.Probe1:f2}:{meta.Probe2:f2}]") ?? caption;
      }
      RendererRectModel frame = new RendererRectModel(text, level, RenderTypes.ObjectFrame, new Position(meta.Rect.Left, meta.Rect.Top), new Dimension(meta.Rect.Right - meta.Rect.Left, meta.Rect.Bottom - meta.Rect.Top));
      Position[] path = meta.ObjectPath.SafeSelect(i => new Position(i.X, i.Y), e => Loggers.LoggerEx.Log(e)).ToArray();
      RendererPathModel trajectory = new RendererPathModel("", level, RenderTypes.ObjectTrajectory, new Position(meta.Start.X, meta.Start.Y), path, false);
      // A non-null object always yields exactly two models, the frame first and the trajectory
      // second.
      return new BaseModel[2]
      {
        frame,
        trajectory
      };
    }

    /// <summary>
    /// Returns at most one shape per rule, or whatever RenderSpeedAdapter produces for a speed
    /// wire. Any case with no models gives an empty array rather than null.
    /// </summary>
    private BaseModel[] GetRules(
      RuleModel meta,
      AnalyticsModel analytics,
      RenderLevels level,
      bool useCounter)
    {
      if (meta == null)
        return new BaseModel[0];
      BaseModel[] models = null;
      if (meta.RuleType == RuleTypesModels.Speedwire)
        models = analytics == null ? new BaseModel[0] : (analytics.SpeedWires?.FirstOrDefault(s => s.Guid == meta.Id) is SpeedWireModel speedWireModel ? RenderSpeedAdapter.Convert(speedWireModel, 0, 0, level, false, true) : null);
      else if (meta.RuleType == RuleTypesModels.Tripwire)
      {
        // With useCounter, a rule named Gate with a counter of 12 is labelled Gate (12).
        models = new RendererLineModel[1]
        {
          new RendererLineModel(meta.Name + (useCounter ? $" ({meta.Counter})" : ""), level, RenderTypes.RuleLine, new Position(meta.Points[0].X, meta.Points[0].Y), new Position(meta.Points[1].X, meta.Points[1].Y))
        };
      }
      else if (meta.Points.Length > 2)
      {
        // Other rules are drawn as a closed zone only when they have more than two points; with
        // one or two points, models stays null and the method returns an empty array.
        Position[] points = (meta.Points.SafeSelect(i => new Position(i.X, i.Y), e => Loggers.LoggerEx.Log(e))).ToArray();
        Position position = points.FirstOrDefault();
        Position[] rest = points.Skip(1).ToArray();
        models = new RendererPathModel[1]
        {
          new RendererPathModel(meta.Name + (useCounter ? $" ({meta.Counter})" : ""), level, RenderTypes.RuleZone, position, rest, true)
        };
      }
      return models ?? new BaseModel[0];
    }

    /// <summary>
    /// Converts one frame of live analytics: every tracked object (frame and trajectory), every
    /// rule with points, and the speed wires of the analytics model, all at the Info level.
    /// useCounter appends rule counters to the names; showCaption names the speed wires.
    /// </summary>
    public RenderModel Convert(
      VAMetadata meta,
      AnalyticsModel analytics,
      bool useCounter,
      bool showCaption,
      string culture)
    {
      // Live objects are copied into ObjectModel so GetObject can be reused. Enum values are cast
      // directly, and a missing ObjectPath becomes empty.
      BaseModel[] objects = (meta?.VaObjects ?? new VAObject[0])
        .SafeSelect(o => this.GetObject(new ObjectModel
        {
          Id = o.Id,
          Num = o.Num,
          Origin = (OriginsModels)o.VaOrigin,
          SubOrigin = (OriginsSubModels)o.VaVehType,
          Gender = (GenderModels)o.VaGenderType,
          Age = o.FaceAge,
          ObjectPath = (o.ObjectPath ?? new VAPoint[0]).Select(i => new PointModel(i.X, i.Y)).ToArray(),
          Position = new PointModel(o.Position.Point.X, o.Position.Point.Y),
          Start = new PointModel(o.Start.Point.X, o.Start.Point.Y),
          Rect = new RectModel { Left = o.Rect.Left, Top = o.Rect.Top, Right = o.Rect.Right, Bottom = o.Rect.Bottom },
          Probe1 = o.Probe1,
          Probe2 = o.Probe2
        }, RenderLevels.Info, culture), e => Loggers.LoggerEx.Log(e))
        .SelectMany(i => i).ToArray();
      // Rules without points are skipped. Speed models that GetRules returns for speed wire rules
      // go unused, because only paths and lines are taken from rules; speeds come from all
      // analytics speed wires below.
      BaseModel[] rules = (meta?.VaRules ?? new VARule[0])
        .Where(r => r.Points != null)
        .SafeSelect(r => this.GetRules(new RuleModel
        {
          Id = r.Id,
          Name = r.Name,
          RuleType = (RuleTypesModels)r.RuleType,
          Counter = r.Counter,
          Points = r.Points.Select(i => new PointModel(i.X, i.Y)).ToArray()
        }, analytics, RenderLevels.Info, useCounter) ?? new BaseModel[0], e => Loggers.LoggerEx.Log(e))
        .SelectMany(i => i).ToArray();
      RendererSpeedModel[] speeds = (analytics?.SpeedWires ?? new SpeedWireModel[0])
        .SafeSelect(sw => RenderSpeedAdapter.Convert(sw, 0, 0, RenderLevels.Info, useCounter, showCaption), e => Loggers.LoggerEx.Log(e))
        .SelectMany(i => i).OfType<RendererSpeedModel>().ToArray();
      return new RenderModel(analytics?.PresetType, rules.OfType<RendererPathModel>().ToArray(), rules.OfType<RendererLineModel>().ToArray(), speeds,
        objects.OfType<RendererPathModel>().ToArray(), objects.OfType<RendererRectModel>().ToArray(), new RendererTextModel[0]);
    }

    /// <summary>
    /// Looks the key up in the WPF application resources and returns the key itself when nothing is
    /// found.
    /// </summary>
    private string GetLocalized(string key) => Application.Current.TryFindResource((object)key)?.ToString() ?? key;
  }
}
