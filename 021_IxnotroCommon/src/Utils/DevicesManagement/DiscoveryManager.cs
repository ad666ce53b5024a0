/*
 * Keeps a live, de-duplicated list of ONVIF devices found by network discovery and publishes a
 * fresh array copy of it whenever it changes. Refresh empties the list, publishes the empty array,
 * and starts a new discovery run through Discover; each node that run reports is marshalled onto
 * the private event-loop scheduler before it touches the list. All reads and writes of the list
 * happen in callbacks on that scheduler. Dispose releases the scheduler and the current discovery
 * subscription together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using UtilsCommon;
using UtilsDisposables;
using System.Net;
using System.Reactive.Concurrency;
using utils;
using odm.core;

namespace Ixnotro.Common.Utils.DevicesManagement
{
    public class DiscoveryManager : IDisposable
    {
        /// <summary>
        /// Backed by a ReplaySubject with no buffer limit, so a late subscriber first receives
        /// every array published so far and then live updates.
        /// </summary>
        public IObservable<OnvifNode[]> ObserveDevices => _subjDevices;

        /// <summary>
        /// Event-loop scheduler that serialises all access to _discovered; the constructor
        /// registers it with _disposables so Dispose releases it.
        /// </summary>
        private readonly IScheduler ctx;

        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly SerialTrack _discoveryDisp = new SerialTrack();
        /// <summary>
        /// Holds at most one node per EndpointReference; it is only read and written inside
        /// callbacks scheduled on ctx.
        /// </summary>
        private readonly List<OnvifNode> _discovered = new List<OnvifNode>();
        private readonly ISubject<OnvifNode[]> _subjDevices = new ReplaySubject<OnvifNode[]>();

        public DiscoveryManager ()
        {
            ctx = _disposables.AddNew(new EventLoopSchedulerExt ());
            _disposables.Add(_discoveryDisp);
        }

        public void Refresh ()
        {
            // Queued on ctx before the new discovery subscription is made, so subscribers see an
            // empty array when a refresh starts.
            ctx.Schedule(() =>
            {
                _discovered.Clear();
                _subjDevices.OnNext (_discovered.ToArray ());
            });

            // Clearing the tracker first ends the previous discovery run before a new one is
            // created, so two runs never feed the list at once.
            _discoveryDisp.Disposable = null;
            _discoveryDisp.Disposable =
                Discover ()
                    .ObserveOnSafe(ctx)
                    .Subscribe (
                        it =>
                        {
                            // A node is added only when no listed node has the same
                            // EndpointReference. For example, if a device answers twice with
                            // endpoint "A", the second copy is ignored and no extra array is
                            // published.
                            if (_discovered.All( i=> i.EndpointReference != it.EndpointReference))
                            {
                                _discovered.Add(it);
                                _subjDevices.OnNext (_discovered.ToArray ());
                            }
                        }, e =>
                        {
                            // Discovery errors are only logged; the list keeps whatever was found
                            // before the failure.
                            Loggers.LoggerEx.Log(e, null, nameof(Refresh));
                        }
                    );
        }

        /// <summary>
        /// Runs one ONVIF discovery and turns each reported INvtNode into an OnvifNode on the
        /// returned stream. The manager, scheduler and subscriptions it creates live in disp and
        /// are released by the cleanup attached to the result. Failures while starting discovery
        /// are logged, and the stream is still returned without emitting anything.
        /// </summary>
        private IObservable<OnvifNode> Discover ()
        {
            var discv = CommonEx.ToType<INvtManager>(new NvtManager ());
            var disp = new CompositeTrack ();
            disp.AddNew (new EventLoopSchedulerExt ());
            var discoveryDisp = disp.AddNew(new SerialTrack());
            var sub = disp.AddNew(new SerialTrack());

            var subjResult = new Subject<OnvifNode> ();

            try
            {
                try
                {
                    // Subscribing to reported nodes before discovery starts means no node is lost
                    // if one is reported as soon as discovery begins.
                    sub.Disposable = discv.Observe ()
                       .Subscribe (nvt =>
                            {
                                subjResult.OnNext (OnvifNode.Create (nvt));
                            });
                    // Starts a discovery run limited to 10 seconds; its handle is kept in
                    // discoveryDisp so disposing disp stops it.
                    discoveryDisp.Disposable = discv.Discover (TimeSpan.FromSeconds (10));
                }
                catch (Exception e)
                {
                    Loggers.LoggerEx.Log(e, null, nameof(Discover));
                }
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e, "DISCOVERY!", nameof(Discover));
            }

            // The cleanup action disposes disp, and any exception thrown while doing so is logged
            // rather than rethrown.
            return subjResult.FinallySafe (
                () => { disp.Dispose (); },
                e => { Loggers.LoggerEx.Log(e, null, nameof(Discover)); });
        }

        private async Task<NodeState[]> GetSates(IEnumerable<Task<NodeState>> states) => await Task.WhenAll(states.ToArray());

        private IEnumerable<Task<NodeState>> CheckOnline()=> _discovered
                    .Select(node => 
                        node.Uris                          
                            .Select(l => {
                                IPAddress temp;
                                return IPAddress.TryParse(l.Host, out temp) ? temp : null;
                            }, e => { Loggers.LoggerEx.Log(e, null, nameof(CheckOnline)); })
                            .Where(i => i!=null)
                            .Select(
                                addr => Task.Run(() =>
                                {
                                    var p = new Ping();
                                    try
                                    {
                                        var reply = p.Send(addr, 1000);
                                        if (reply != null && reply.Status == IPStatus.Success)
                                            return new NodeState(node, true);
                                    }
                                    catch
                                    {
                                    }
                                    return new NodeState(node, false);
                                }),
                                e => { Loggers.LoggerEx.Log(e, null, nameof(CheckOnline)); }),
                            e =>
                            {
                                Loggers.LoggerEx.Log(e, null, nameof(CheckOnline));
                            })
                    .SelectMany(i=> i);

        /// <summary>
        /// Disposes the scheduler and the current discovery subscription, both registered in
        /// _disposables.
        /// </summary>
        public void Dispose() => _disposables.Dispose();

        private class NodeState
        {
            public OnvifNode Node { get; }
            public bool Online { get; }
            public NodeState(OnvifNode node, bool online)
            {
                Node = node;
                Online = online;
            }
        }
    }
}
