/*
 * Lets consumers subscribe to storage configuration changes; StorageConfigManager implements it.
 */
using System;
using Ixnotro.Common.Configs;

namespace Ixnotro.Storage.Configs
{
	public interface IStorageConfigManager
	{
		IObservable<ConfigsPair<StorageConfigModel>> ObserveConfig { get; }
	}
}
