/*
 * Wraps a flow Event together with the channel it came from, so views can bind to flat properties.
 * Most getters read straight through to the wrapped event, Type and Origin turn its integer codes
 * into resource text, and DatabaseId is left for the caller to assign.
 */
using System;
using VAnalytics.CYVIVIA.Flow;

namespace VAnalytics.CYVIVIA
{
    public class CyviviaEventAdapter
    {
        /// <summary>
        /// Rounds to three decimals, so 12.34567 shows as 12.346.
        /// </summary>
        public double Timestamp { get => Math.Round(original.timestamp,3); }

        public string Type
        {
            get
            {
                // The enum member name is the resource key, and WPF FindResource throws when no
                // resource has that key.
                return (string)System.Windows.Application.Current.FindResource(((Event.Types)original.type).ToString());
            }
        }
        public int DatabaseId { get; set; }

        public int ObjectId { get => original.objectId; }
        public int RuleId { get => original.ruleId; }
        public string RuleName { get => original.ruleName; }
        public string ChannelName { get; set; }
        public Guid ChannelGuid { get; set; }
        public string Snapshot { get => original.screenshotPath; }
        public string Recording { get => original.recordingPath; }
        public string VideoFileName { get => original.videoFileName; }
        public DateTime VideoFileTime { get => original.videoFileTime; }
        public DateTime AddedTime { get => original.time; }
        public string Origin { get
            {
                return (string)System.Windows.Application.Current.FindResource(((Flow.Object.Origin)original.origin).ToString());
            }
        }
        public Event original;
        public CyviviaEventAdapter(Event e, string channelName, Guid channelGuid)
        {
            ChannelName = channelName;
            ChannelGuid = channelGuid;
            original = e;
        }
    }
    
}
