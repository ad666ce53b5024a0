/*
 * Finds ONVIF devices on the network and publishes the list of unique nodes found so far. Refresh
 * clears that list and starts a new discovery run. Each NVT reported by the run is turned into an
 * OnvifNode on one event-loop scheduler, and nodes whose EndpointReference is already listed are
 * skipped. A new array snapshot goes out after each change. One CompositeDisposable per refresh
 * holds that run's subscription and discovery calls, and the next Refresh or Dispose tears it
 * down.
 */
using DiscoveryManagerContract;
using odm.core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace DiscoveryManager
{
    [Export(typeof(IDiscoveryManager))]
    internal class DiscoveryManager : IDiscoveryManager
    {
        /// <summary>
        /// Owns the scheduler and the refresh slot, so disposing it stops the event-loop thread and
        /// any running discovery.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly SerialDisposable _refreshDisp = new SerialDisposable();
        private readonly IScheduler ctx;
        /// <summary>
        /// Changed only inside actions scheduled on ctx, which is what keeps the clear and the
        /// appends from racing.
        /// </summary>
        private readonly List<OnvifNode> _discovered = new List<OnvifNode>();
        private readonly INvtManager _discover;
        /// <summary>
        /// A ReplaySubject, so a late subscriber receives every earlier snapshot in order, not only
        /// the latest one.
        /// </summary>
        private readonly ISubject<IOnvifNode[]> _subjDevices = new ReplaySubject<IOnvifNode[]>();
        public IObservable<IOnvifNode[]> ObserveDevices { get => _subjDevices; }

        public DiscoveryManager()
        {
            // An EventLoopScheduler runs all scheduled work one item at a time on its own thread.
            ctx = _disposables.AddNew(new EventLoopScheduler());
            _disposables.Add(_refreshDisp);
            _discover = new NvtManager().ToType<INvtManager>();
        }
        public void Refresh()
        {
            // The clear is queued on ctx before the new subscription below exists, so its empty
            // snapshot is emitted ahead of any node from this run.
            ctx.Schedule(() =>
            {
                _discovered.Clear();
                _subjDevices.OnNext(_discovered.ToArray());
            });
            // Assigning null disposes the previous refresh's subscription and discovery calls
            // before new ones are attached.
            _refreshDisp.Disposable = null;
            var refreshDisp = new CompositeDisposable();
            _refreshDisp.Disposable = refreshDisp;
            _discover.Observe()
                .ObserveOn(ctx)
                .Subscribe(nvt =>
                {
                    var node = OnvifNode.Create(nvt);
                    // A linear scan by EndpointReference, so a device reported several times
                    // becomes one entry and triggers one snapshot.
                    if (_discovered.All(i => i.EndpointReference != node.EndpointReference))
                    {
                        _discovered.Add(node);
                        _subjDevices.OnNext(_discovered.ToArray());
                    }
                }, e => e.LogConsole(), refreshDisp);
            refreshDisp.Add(_discover.Discover(TimeSpan.FromSeconds(10)));
            refreshDisp.Add(_discover.Discover(TimeSpan.FromSeconds(10)));
        }
        /// <summary>
        /// Awaits every probe together; an empty sequence yields an empty array.
        /// </summary>
        async Task<NodeState[]> GetSates(IEnumerable<Task<NodeState>> states)
        {
            return await Task.WhenAll(states.ToArray());
        }

        /// <summary>
        /// Yields one ping task per node URI whose host parses as an IP address; hostnames are
        /// dropped. A node with two IP URIs yields two NodeState results, and a timeout of 1000 ms
        /// or any exception counts as offline.
        /// </summary>
        private IEnumerable<Task<NodeState>> CheckOnline()
        {
            return _discovered
                .Select(node => node.Uris
                        .Select(saddr => { if (IPAddress.TryParse(saddr.Host, out var addr)) return addr; return null; }, e => e.LogConsole())
                        .Where(i => i != null)
                        .Select(addr =>
                        {
                            return Task.Run(() =>
                            {
                                Ping pingsender = new Ping();
                                try
                                {
                                    PingReply reply = pingsender.Send(addr, 1000);
                                    if (reply != null && reply.Status == IPStatus.Success)
                                        return new NodeState(node, true);
                                }
                                catch { }
                                return new NodeState(node, false);
                            });
                        }, e => e.LogConsole()),
                    e => e.LogConsole())
                .SelectMany(i => i);
        }
        class NodeState
        {
            public OnvifNode Node { get; }
            public bool Online { get; }
            public NodeState(OnvifNode node, bool online)
            {
                Node = node;
                Online = online;
            }
        }
        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
