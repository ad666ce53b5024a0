/*
 * A data-contract event record whose properties are all settable. StrId builds a text key from the
 * time, object number, event type and rule id. ValidteTime returns a copy whose EventTime is
 * marked as UTC.
 */
using System;
using System.Runtime.Serialization;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;


namespace Ixnotro.Storage.Interfaces.Types
{
  [Serializable]
  [DataContract]
  public class StorageEventModel
  {
    [DataMember] public EventTypeModels     EventType    { get; set; }
    [DataMember] public OriginsModels       Origin       { get; set; }
    [DataMember] public OriginsSubModels    SubOrigin    { get; set; }
    [DataMember] public GenderModels        Gender       { get; set; }
    [DataMember] public int                 Age          { get; set; }
    [DataMember] public double              Speed        { get; set; }
    [DataMember] public RuleModel           Rule         { get; set; }
    [DataMember] public int                 ObjectNumber { get; set; }
    [DataMember] public double[]            ObjectFrame  { get; set; }
    [DataMember] public DateTime            EventTime    { get; set; }
    [DataMember] public MediaStoragePackModel Recording   { get; set; }
    [DataMember] public MediaStoragePackModel Snapshot    { get; set; }


    public StorageEventModel(EventTypeModels evntType, OriginsModels origin, OriginsSubModels subOrigin,
      GenderModels gender, int age, double speed, RuleModel rule, int objectNumber, double[] objectFrame,
      DateTime eventTime, MediaStoragePackModel recording, MediaStoragePackModel snapshot)
    {
      EventType = evntType;
      Origin = origin;
      SubOrigin = subOrigin;
      Gender = gender;
      Age = age;
      Speed = speed;
      Rule = rule;
      ObjectNumber = objectNumber;
      ObjectFrame = objectFrame;
      EventTime = eventTime;
      Recording = recording;
      Snapshot = snapshot;
    }
    public StorageEventModel() { }

    /// <summary>
    /// The format has no date and uses the 12-hour hh specifier, so 14:05:09.123 and 02:05:09.123
    /// both print as 02:05:09.123. Events 12 hours or whole days apart with the same object number,
    /// type and rule therefore share a key. A null Rule contributes Guid.Empty.
    /// </summary>
    public string StrId => string.Format("{0:hh:mm:ss.fff}_{1}_{2}_{3}", EventTime, ObjectNumber, EventType,
      Rule?.Id ?? Guid.Empty);

    /// <summary>
    /// SpecifyKind only relabels the Kind and leaves the ticks unchanged, so a local time is not
    /// converted. The other fields, including the ObjectFrame array and the model references, are
    /// passed to the new instance as-is, so both instances share them.
    /// </summary>
    public static StorageEventModel ValidteTime(StorageEventModel e)
    {
      return new StorageEventModel(e.EventType, e.Origin, e.SubOrigin, e.Gender, e.Age, e.Speed, e.Rule,
        e.ObjectNumber, e.ObjectFrame,
        DateTime.SpecifyKind(e.EventTime, DateTimeKind.Utc), e.Recording, e.Snapshot);
    }
  }
}
