/*
 * Groups the objects, rules and events of one analytics result into arrays, and Clone rebuilds all
 * three by calling each element's own Clone.
 */
using System.Linq;

namespace VAnalytics.Types
{
    public class VAMetadata
    {
        public VAObject[] VaObjects { get; }
        
        public VARule[] VaRules { get; }
        
        public VAEvent[] VaEvents { get; }

        public VAMetadata(VAObject[] vaObjects, VARule[] vaRules, VAEvent[] vaEvents)
        {
            VaObjects = vaObjects;
            VaRules = vaRules;
            VaEvents = vaEvents;
        }

        public VAMetadata Clone()
        {
            // Throws if any array is null or holds a null element.
            return new VAMetadata(VaObjects.Select(it => it.Clone()).ToArray(), VaRules.Select(it => it.Clone()).ToArray(),
                VaEvents.Select(it => it.Clone()).ToArray());
        }
    }
}
