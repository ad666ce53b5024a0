/*
 * Publishes core configuration pairs, plus uint UI password and location-permission values, as
 * observable streams.
 */
using System;
using Ixnotro.Common.Configs;

namespace Ixnotro.Core.Configs
{
    public interface ICoreConfigManager
    {
        IObservable<ConfigsPair<CoreConfigModel>> ObserveConfig { get; }
        IObservable<uint> ObserveUiPassword { get; }
        IObservable<uint> ObserveLocationPermissions { get; }
    }
}
