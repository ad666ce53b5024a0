/*
 * Builds the counting objects for a preset. Create returns a CounterHistogram subclass for a
 * preset and Guid, and CreateLiveTime returns the matching CommonLiveTime subclass. Both look the
 * preset up in a static table of factory delegates, passing the None entry to Get as the fallback,
 * and then invoke the delegate they get back.
 */
using Ixnotro.Common.Models;
using System;
using System.Collections.Generic;
using UtilsCommon;
using Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms
{
    static class CounterFactory
    {
        /// <summary>
        /// The None entry must stay in both tables, because Create and CreateLiveTime read it
        /// directly with the indexer to build the fallback, and that throws if the key is missing.
        /// </summary>
        private static readonly Dictionary<PresetTypes,Func<Guid, CounterHistogram>> _map = new Dictionary<PresetTypes, Func<Guid, CounterHistogram>>
        {
            { PresetTypes.None,(Guid id)=>new CounterHistogram(id) },
            { PresetTypes.AiPreset,  (Guid id)=>new AiPresetCounter(id) },
            { PresetTypes.AiPeoplePreset,  (Guid id)=>new AiOverheadPresetCounter(id) },
            { PresetTypes.FacePreset, (Guid id)=>new FacePresetCounter(id) },
        };

        private static readonly Dictionary<PresetTypes,Func<CommonLiveTime>> _liveTimeMap= new Dictionary<PresetTypes, Func<CommonLiveTime>>
        {
            { PresetTypes.None, ()=>new CommonLiveTime() },
            { PresetTypes.AiPreset,   ()=>new AiLiveTime() },
            { PresetTypes.AiPeoplePreset,   ()=>new AiOverheadLiveTime() },
            { PresetTypes.FacePreset, ()=>new FaceLiveTime() },
        };

        public static CounterHistogram Create(Guid id,PresetTypes preset) =>
            _map.Get(preset, _map[PresetTypes.None])(id);

        public static CommonLiveTime CreateLiveTime(PresetTypes preset) =>
            _liveTimeMap.Get(preset, _liveTimeMap[PresetTypes.None])();
    }
}
