/*
 * Bundles one channel's id with rule counters, typed counters and a batch of events. The events
 * are copied into a private list and exposed read-only, while both counter arrays keep the
 * references passed in.
 */
using System.Collections.Generic;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;

namespace Ixnotro.Storage.Interfaces.Types
{
  public class StorageEventsPack
  {
    public UtilsCommon.Id<ICoreChannelConfigModel> ChannelId   { get; }
    public CommonCounter[]                         RulesCounter { get; private set;}
    public TypedCounter[]                          TypedCounters { get; private set;}

    public IReadOnlyList<StorageEventModel> Events => _events;
    private readonly List<StorageEventModel> _events = new List<StorageEventModel>();
    public StorageEventsPack(UtilsCommon.Id<ICoreChannelConfigModel> channelId, CommonCounter[] rulesCounter, TypedCounter[] typedCounters, StorageEventModel[] events)
    {
      ChannelId     = channelId;
      RulesCounter  = rulesCounter;
       // AddRange copies the array's elements, so later changes to the caller's array don't reach
       // Events. A null events array throws ArgumentNullException here.
       _events.AddRange(events);
      TypedCounters = typedCounters;
    }
  }
}
