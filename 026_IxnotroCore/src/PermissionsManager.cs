/*
 * Keeps one ChannelPermissionsManager per video channel, in step with the channel collections that
 * Run subscribes to, and applies paid levels through SetPayedChannels. Both paths publish every
 * channel's id and level on a replay subject that keeps the latest snapshot. Channels exist only
 * after Run has seen them.
 */
using Ixnotro.Core.Configs;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Loggers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using UtilsCommon;

namespace Ixnotro.Core
{
    internal class PermissionsManager
    {
        private readonly Dictionary<Id<CoreChannelConfigModel>, ChannelPermissionsManager> _channelsPermissions;

        public IObservable<ChanIdValueRecord<int>[]> ObserveChannelsPermissions => _subjPermission;

        private readonly ReplaySubject<ChanIdValueRecord<int>[]> _subjPermission = new ReplaySubject<ChanIdValueRecord<int>[]>(1);

        public PermissionsManager()
        {
            _channelsPermissions = new Dictionary<Id<CoreChannelConfigModel>, ChannelPermissionsManager>();
        }

        /// <summary>
        /// This throws KeyNotFoundException for a channel that Run has not added.
        /// </summary>
        public ChannelPermissionsManager GetForChannel(Id<CoreChannelConfigModel> id) => _channelsPermissions[id];

        internal IDisposable Run(IObservable<IVideoChannel[]> observeCollectionChanged)
        {
            // Clearing first means the first emitted collection is compared against an empty map.
            _channelsPermissions.Clear();

            return observeCollectionChanged.Subscribe(chans =>
            {
                var r = _channelsPermissions.Keys.ToArray()
                    .UpdateJoin(chans, i => i, i => i.Id);

                // Removals run before additions, and each item's error goes to the log lambda.
                r.ToRemove.ForEach(i => _channelsPermissions.Remove(i), e => e.Log());
                r.ToAdd.ForEach(i => _channelsPermissions.Add(i.Id, new ChannelPermissionsManager(i.Id)), e => e.Log());

                // Newly added channels appear in the snapshot at level 0.
                _subjPermission.OnNext(_channelsPermissions.Select(i => new ChanIdValueRecord<int>(i.Key, i.Value.Level)).ToArray());
            }, e => e.Log());
        }

        /// <summary>
        /// Managers that UpdateJoin lists in ToRemove against chans are reset to 0. Each id matched
        /// by the inner join then gets SetPermission with its value; if an id appears twice in
        /// chans, the later value wins.
        /// </summary>
        internal void SetPayedChannels(ChanIdValueRecord<int>[] chans)
        {
            // reset payment
            _channelsPermissions.UpdateJoin(chans, i => i.Key, i => i.Id)
                .ToRemove.ForEach(i => _channelsPermissions[i.Key].RemovePermission(), e => e.Log());

            // set payment
            _channelsPermissions.Join(chans, i => i.Key, i => i.Id, (o, e) => new { manager = o.Value, value = e.Value })
                .ForEach(i => i.manager.SetPermission(i.value), e => e.Log());

            // Ids in chans with no manager were skipped, so the snapshot lists only channels known
            // from Run.
            _subjPermission.OnNext(_channelsPermissions.Select(i => new ChanIdValueRecord<int>(i.Key, i.Value.Level)).ToArray());
        }
    }
}
