/*
 * Defines plain data classes for cached messages. A base class carries an id, a base address and
 * headers. Each subclass adds one Content payload: a heatmap, histograms, or an array of analytics
 * events with counters. The XmlInclude attributes on the base let XmlSerializer write and read
 * these subclasses through a MessageModel-typed reference.
 */
using System;
using System.Collections.Generic;
using Ixnotro.Communication.Messages;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Models;

namespace Ixnotro.Communication.Messages.Cache
{
    [System.Xml.Serialization.XmlInclude(typeof(MessageHeatModel))]
    [System.Xml.Serialization.XmlInclude(typeof(MessageHistogramModel))]
    [System.Xml.Serialization.XmlInclude(typeof(MessageEventsModel))]
    [System.Xml.Serialization.XmlInclude(typeof(StringIntModel))]

    public class MessageModel
    {
        public string Id { get; set; }
        public string BaseAddress { get; set; }
        /// <summary>
        /// Headers are kept as a list of string arrays rather than a dictionary, which is a shape
        /// XmlSerializer can handle.
        /// </summary>
        public List<string[]> Headers { get; set; }
    }

    public class MessageHeatModel : MessageModel
    {
        public RequestHeatmap Content { get; set; }
    }

    public class MessageHistogramModel : MessageModel
    {
        public RequestHistograms Content { get; set; }
    }

    public class metacache
    {
        public double[] coords { get; set; }
    }


    public class AnalyticsEventModel
    {
        public string channel_id { get; set; }
        public string source_id { get; set; }

        public int event_type { get; set; }
        public int event_origin { get; set; }
        public int event_suborigin { get; set; }
        /// <summary>
        /// Nullable, so an event may carry no object id.
        /// </summary>
        public int? object_id { get; set; }
        public string snapshot_id { get; set; }
        public string record_id { get; set; }
        public metacache metadata { get; set; }
        public DateTime event_time { get; set; }
    }

    public class MessageEventsModel : MessageModel
    {
        public AnalyticsEventModel[] Content { get; set; }
        public StringIntModel[] Counter { get; set; }
    }
}
