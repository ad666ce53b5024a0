/*
 * Serializable argument holders for storage queries: an event filter with time bounds, origins and
 * per-Guid integer arrays, a zone-histogram request, and a stored-snapshot request whose fields
 * match RequestStoredSnapshot's parameters one to one.
 */
using System;
using System.Collections.Generic;
using Ixnotro.Common.Models;

namespace Ixnotro.Storage.Interfaces.Types
{
  [Serializable]
  public class StatisticsFiltersModel
  {
    public Dictionary<Guid, int[]> SourceData { get; set; }

    public OriginsModels[] Origins { get; set; }
    public OriginsSubModels[] SubOrigins { get; set; }
    public DateTime From { get; set; }
    public DateTime To { get; set; }

    /// <summary>
    /// Only the time bounds are printed, one per line, so SourceData, Origins and SubOrigins never
    /// appear in a filter's text.
    /// </summary>
    public override string ToString() => $"Filter:{Environment.NewLine}from: {From}{Environment.NewLine}to:   {To}";
  }

  [Serializable]
  public class StatisticsZoneHistogramFilterModel
  {
    public string IdValue            { get; set; }
    public DateTime ValueFrom        { get; set; }
    public DateTime ValueTo          { get; set; }
    public Guid[]   Rules            { get; set; }
    /// <summary>
    /// The parameterless constructors let serializers create an instance and fill the properties
    /// afterwards, while the other constructors set every property at once.
    /// </summary>
    public StatisticsZoneHistogramFilterModel() { }
    public StatisticsZoneHistogramFilterModel(string idValue, DateTime valueFrom, DateTime valueTo, Guid[] rules)
    {
      IdValue = idValue;
      ValueFrom = valueFrom;
      ValueTo = valueTo;
      Rules = rules;
    }
  }
  [Serializable]
  public class StatisticsRequestSnapshotFiltersModel
  {
    public string   ChanId     { get; set; }
    public int      Index      { get; set; }
    public string   CloudIndex { get; set; }
    public string   CloudTime  { get; set; }
    public DateTime Time       { get; set; }
    public StatisticsRequestSnapshotFiltersModel() { }
    public StatisticsRequestSnapshotFiltersModel(string chanId, int index, string cloudIndex, string cloudTime,
      DateTime time)
    {
      ChanId = chanId;
      Index = index;
      CloudIndex = cloudIndex;
      CloudTime = cloudTime;
      Time = time;
    }
  }
}
