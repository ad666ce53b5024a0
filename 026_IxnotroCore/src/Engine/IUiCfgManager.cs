/*
 * Contract for a source of UiConfigIpc values that can be told to refresh.
 */
using System;
using Ixnotro.Common.Types;

namespace Ixnotro.Core.Engine
{
    public interface IUiCfgManager
    {
        IObservable<UiConfigIpc> ObserveUiConfig { get; }

        void Update();
    }
}
