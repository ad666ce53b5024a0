/*
 * Bundles the data for a recent-events list in an immutable holder: the events array, the channel
 * id, a count and an observable of the channel name. Count is stored as given and is never
 * compared with the array length.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using UtilsCommon;

namespace PanelRecentEvents.Models
{
  internal class EventsModel
  {
    public EventsModel(EventModel[] events, Id<ICoreChannelConfigModel> id,
    System.IObservable<string> observeChannelName, int count)
    {
      ObserveChannelName = observeChannelName;
      Count = count;
      Events = events;
      ChannelId = id;
    }

    public EventModel[] Events { get; }
    public Id<ICoreChannelConfigModel> ChannelId { get; }
    public int Count { get; }
    public System.IObservable<string> ObserveChannelName { get; }
  }
}
