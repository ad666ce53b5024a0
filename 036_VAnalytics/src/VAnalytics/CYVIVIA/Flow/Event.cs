/*
 * Defines the CYVIVIA engine's event type and level codes, and an event that stores its type as an
 * int in the base class and turns it back into a Types name for display.
 */
using System;

namespace VAnalytics.CYVIVIA.Flow
{
    /// <summary>
    /// Event types from the CYVIVIA engine. The numeric values are passed through the base constructor
    /// as an int.
    /// </summary>
    public class Event : VaCommon.Flow.Event
    {
        public enum Types : int
        {
            TripwireCrossed     = 1,
            RegionJoin          = 3,
            RegionLeave         = 4,
            MotionInRegionOn    = 5,
            MotionInRegionOff   = 6,
            Running             = 7,
            Loitering           = 8,
            CrowdOn             = 9,
            CrowdOff            = 10,
            Tailgating          = 11,
            AbandonedObject     = 12,
            ObjectAppear        = 13,
            ObjectDisappear     = 14,
            Sabotage            = 15,

            MotionStarted       = 16,
            MotionFinished      = 17,

            SceneReset          = 18,
        }

        public enum Level : int
        {
            Info    = 0,
            Alert   = 1
        }

		/// <summary>
		/// Not set by the constructor.
		/// </summary>
		public Guid objectGuid;
        public Guid ruleGuid;

		public override string GetTypeString()
		{
			// A stored number that is not a Types member prints as the number itself.
			return ((Types)type).ToString();
		}

		public Event(Types type_, int objectId_, int ruleId_, int origin_, string ruleName_) : base((int)type_, objectId_, ruleId_, origin_, ruleName_)
        {
        }
    }
}
