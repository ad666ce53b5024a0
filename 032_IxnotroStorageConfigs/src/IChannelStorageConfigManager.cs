/*
 * Exposes a stream of previous and current channel storage configuration pairs to subscribers.
 */
using System;
using Ixnotro.Common.Configs;

namespace Ixnotro.Storage.Configs
{
	public interface IChannelStorageConfigManager
	{
		IObservable<ConfigsPair<ChannelStorageConfigModel>> ObserveConfig { get; }
	}
}
