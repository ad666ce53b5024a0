/*
 * Turns a one-shot snapshot request into a delivery. SendSnapshot sets a flag; the next
 * ProcessSnapshot clears it and, on a thread-pool task, publishes the frame bytes to
 * ObserveSnapshot and passes them to the snapshot host. The replay subject keeps the last bytes,
 * so a late subscriber still receives the most recent snapshot.
 */
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Ixnotro.Common.Models;
using Player.Contracts;
using Player.Interfaces;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
    internal class SendSnapshotManager : IDisposable
    {
        private readonly ISnapshotHost _snapshotHost;
        private bool _snapRequested;
        private readonly ReplaySubject<byte[]> _subjSnapshot = new ReplaySubject<byte[]>(1);
        private readonly object sync = new object();

        public IObservable<byte[]> ObserveSnapshot => _subjSnapshot;

        public SendSnapshotManager(ISnapshotHost snapshotHost)
        {
            _snapshotHost = snapshotHost;
        }

        internal void SendSnapshot()
        {
            lock (sync)
                _snapRequested = true;
        }

        /// <summary>
        /// With reset false this only peeks, so SnapshotsManager can poll without consuming the
        /// request.
        /// </summary>
        public bool CheckSnapshotRequested(bool reset = false)
        {
            bool requested = false;
            lock (sync)
            {
                requested = _snapRequested;
                if (reset)
                    _snapRequested = false;
            }

            return requested;
        }

        public void ProcessSnapshot(FrameInfo frameInfo)
        {
            // Reading and clearing the flag in one locked step means that two requests made before
            // a frame produce a single send.
            if (!CheckSnapshotRequested(true))
                return;

            var snapshotInfo = new SnapshotInfo {Bytes = frameInfo.Bytes};
            Task.Run(() =>
            {
                _subjSnapshot.OnNext(snapshotInfo.Bytes);
                _snapshotHost.SendSnapshot(snapshotInfo);
            });
        }

        public void Dispose()
        {
            _subjSnapshot?.Dispose();
        }
    }
}
