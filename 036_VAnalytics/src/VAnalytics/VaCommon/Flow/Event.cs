using System;

namespace VAnalytics.VaCommon.Flow
{
    /// <summary>
    /// An event raised by a workflow: its type, the object and rule it concerns, and where its
    /// snapshot and recording were stored.
    /// </summary>
    public class Event
    {
        public int type;
        public int objectId;
        public int ruleId;
        public int origin;
        public string ruleName;

        /// <summary>
        /// Stream time of the event in seconds.
        /// </summary>
        public double timestamp;

        /// <summary>
        /// Time the event was added.
        /// </summary>
        public DateTime time = DateTime.Now;

        public string screenshotPath;
        public string recordingPath;
        public string videoFileName;
        public DateTime videoFileTime;

        public Event(int type_, int objectId_, int ruleId_, int origin_, string ruleName_)
        {
            type = type_;
            objectId = objectId_;
            ruleId = ruleId_;
            origin = origin_;
            ruleName = ruleName_;
        }

        public virtual string GetTypeString()
        {
            return type.ToString();
        }
    }
}
