/*
 * Turns one video analytics metadata packet into an event collection. Each event is paired with
 * its object and its rule by id, and rule counters other than object tracking are gathered. Any
 * exception is logged, and whatever was built so far, or empty arrays, is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixnotro.Common.Models;
using UtilsCommon;
using UtilsDisposables;
using VAnalytics.Types;
using Loggers;
using Player.Pipe.PlayerPipes.EventsProcessor;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
    internal sealed class MetadataEventConverter
    {
        /// <summary>
        /// Persists across calls, so event titles and numbers keep increasing over the life of the
        /// converter.
        /// </summary>
        private int _counter;

        public EventModelsCollection Convert(VAMetadata meta)
        {
            var events = new EventModel[] { };
            var counters = new CommonCounter[] { };
            try
            {
                // An event that two objects or rules match (a repeated id) keeps the first of each.
                Dictionary<VAEvent, ObjectModel> objectsMap = meta.VaEvents?.Join(meta.VaObjects ?? new VAObject[] { }, e => e.ObjectId, o => o.Id,
                        (e, o) => new { ev = e, obj = VAProcessor.GetObject(o) })
                    .DistinctBy(i => i.ev).ToDictionary(i => i.ev, i => i.obj);
                // Events whose rule id matches no rule are missing from this map, and the lookups
                // below then leave the rule null; the same holds for objects.
                Dictionary<VAEvent, RuleModel> rulesMap = meta.VaEvents?.Join(meta.VaRules ?? new VARule[] { }, e => e.RuleId, o => o.Id,
                        (e, o) => new { ev = e, rule = VAProcessor.GetRule(o) })
                    .DistinctBy(i => i.ev).ToDictionary(i => i.ev, i => i.rule);
                events = meta.VaEvents?.Select(evnt =>
                    {
                        objectsMap.TryGetValue(evnt, out var obj);
                        rulesMap.TryGetValue(evnt, out var rule);
                        // With _counter at 5, the title ends in " 5" and the event gets number 6,
                        // since the number is read after the increment.
                        var title = $"{evnt.VaEventType}{evnt.Time.GetPosix()} {_counter}";
                        _counter++;
                        var num = _counter;
                        return new EventModel(title, num, (EventTypeModels)evnt.VaEventType, VAProcessor.GetOrigin(meta, evnt.ObjectId), VAProcessor.GetVehicleType(meta, evnt.ObjectId),
                            VAProcessor.GetGenderType(meta, evnt.ObjectId), 0, VAProcessor.GetGenderAge(meta, evnt.ObjectId),
                            rule, obj, VAProcessor.GetNumber(meta, evnt.ObjectId), evnt.Description, evnt.Time, evnt.Timestamp);
                    }, e => { LoggerEx.Log(e); })
                    .ToArray() ?? new EventModel[] { };
                // Gives one counter per rule id; a null rule list leaves counters null, which the
                // next check replaces with an empty array.
                counters = meta.VaRules?.Where(i => i.RuleType != VARule.RuleTypes.TrackingObjects).Select(i => new CommonCounter(i.Id, i.Counter)).DistinctBy(i => i.RuleId).ToArray();
                if (counters == null)
                {
                    counters = new CommonCounter[] { };
                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }

            // Typed counters and the text fields are left empty, and the timestamp is the
            // conversion time in UTC.
            return new EventModelsCollection(events, counters, new TypedCounter[] { }, DateTime.UtcNow, "", "", "", "");
        }
    }
}
