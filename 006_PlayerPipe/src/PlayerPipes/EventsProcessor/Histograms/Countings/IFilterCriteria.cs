/*
 * Contract that groups EventModel arrays by CounterType or builds FilteredData from events and int
 * ids.
 */
using System.Collections.Generic;
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
  interface IFilterCriteria
  {
    IDictionary<CounterType, EventModel[]> Filter(EventModel[] evnts);
    FilteredData FilterByIds(EventModel[] evnts, int[] ids);
  }
}
