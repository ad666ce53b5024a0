/*
 * Publishes recording configuration as an observable stream of config pairs.
 */
using System;
using Ixnotro.Common.Configs;

namespace Ixnotro.Core.Configs
{
    public interface IRecordingConfigManager
    {
        IObservable<ConfigsPair<CoreRecordingConfigModel>> ObserveConfig { get; }
    }
}
