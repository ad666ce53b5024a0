/*
 * Bridges the UI config over IPC: Update sends a config request through the server and then
 * signals local observers, and SetUiConfig publishes a config to subscribers.
 */
using System;
using System.Reactive.Subjects;
using Ixnotro.Common.Types;
using Ixnotro.Service.IPC;

namespace Ixnotro.Core.Engine
{
    public class UIConfigManagerProxy : IUiCfgManager
    {
        readonly EngineIPCServer _server;

        public IObservable<UiConfigIpc> ObserveUiConfig => _subjConfig;

        /// <summary>
        /// Fires on every Update, when the UI is asked for its config.
        /// </summary>
        public IObservable<bool> ObserveRequestUiConfig => _subjRequest;

        readonly ISubject<bool> _subjRequest = new Subject<bool>();
        
        /// <summary>
        /// Replays only the most recent config, so late subscribers get the current one at once;
        /// nothing is replayed before the first SetUiConfig.
        /// </summary>
        ISubject<UiConfigIpc> _subjConfig = new ReplaySubject<UiConfigIpc>(1);

        public UIConfigManagerProxy(EngineIPCServer server)
        {
            _server = server;
        }

        public void SetUiConfig(UiConfigIpc conf) =>
            _subjConfig.OnNext(conf);

        public void Update()
        {
            _server.SendRequestUiConfig(true);
            _subjRequest.OnNext(true);
        }
    }
}
