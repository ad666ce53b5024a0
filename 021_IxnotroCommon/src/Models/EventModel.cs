/*
 * Describes one event as a serializable record. It holds a name and frame id, the event type,
 * origin and sub-origin, gender, age and speed, the matching rule, the object involved, an
 * optional number, a text description, a DateTime and a numeric timestamp. The full constructor
 * copies each argument into its property, and the parameterless one serves serializers.
 * FullEventName, StrId and Inf build identifier strings from these values; StrId and Inf have no
 * DataMember, so data-contract serialization skips them.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class EventModel
    {
        public EventModel()
        {
        }

        public EventModel(string name, int frameid, EventTypeModels eventType, OriginsModels origin,OriginsSubModels subOrigin, GenderModels gender, double speed,
            int age, RuleModel rule,
            ObjectModel obj, int? number, string description, DateTime eventTime, double eventTimestamp)
        {
            EventName = name;
            EventFrameId = frameid;
            EventType = eventType;
            Origin = origin;
            SubOrigin = subOrigin;
            Gender = gender;
            Age = age;
            Rule = rule;
            Object = obj;
            Number = number;
            Description = description;
            EventTime = eventTime;
            EventTimestamp = eventTimestamp;
            Speed = speed;
        }

        ~EventModel() { }

        /// <summary>
        /// Joins the name and frame id with an underscore; for example, name "Cross" at frame 42
        /// gives "Cross_42".
        /// </summary>
        public string FullEventName()
        {
            return $"{EventName}_{EventFrameId}";
        }

        [DataMember]
        public string EventName { get; set; }

        [DataMember]
        public int EventFrameId { get; set; }

        [DataMember]
        public EventTypeModels EventType { get; set; }

        [DataMember]
        public OriginsModels Origin { get; set; }

        /// <summary>
        /// XmlSerializer writes SubOrigin as an XML attribute and leaves it out when its value
        /// equals Unknown; data-contract serialization ignores both of these attributes.
        /// </summary>
        [XmlAttribute("SubOrigin")]
        [DefaultValue(OriginsSubModels.Unknown)]
        [DataMember]
        public OriginsSubModels SubOrigin { get; set; }

        [DataMember]
        public GenderModels Gender { get; set; }

        [DataMember]
        public int Age { get; set; }

        [DataMember]
        public RuleModel Rule { get; set; }

        [DataMember]
        public ObjectModel Object { get; set; }

        [DataMember]
        public int? Number { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public DateTime EventTime { get; set; }

        [DataMember]
        public double EventTimestamp { get; set; }

        [DataMember]
        public double Speed { get; set; }

        /// <summary>
        /// Formats the time with hh (12-hour hour) plus milliseconds, then appends the type,
        /// origin, sub-origin and rule id. A null Rule contributes Guid.Empty, so a rule-less event
        /// ends in 00000000-0000-0000-0000-000000000000.
        /// </summary>
        public string StrId => $"{EventTime:hh:mm:ss.fff}_{EventType}_{Origin}_{SubOrigin}_{Rule?.Id ?? Guid.Empty}";

        /// <summary>
        /// Unlike StrId, this does not guard against null, so reading it while Object is null
        /// throws NullReferenceException.
        /// </summary>
        public string Inf => $"{Object.Num}_{EventType}";
    }
}
