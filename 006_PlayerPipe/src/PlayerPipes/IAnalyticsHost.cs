/*
 * Exposes analytics metadata, event collections and an analytics-configured signal as observable
 * streams.
 */
using System;
using System.Reactive;
using Ixnotro.Common.Models;
using VAnalytics.Types;

namespace Player.Pipe.PlayerPipes
{
	public interface IAnalyticsHost
	{
		IObservable<VAMetadata> ObserveMetadata { get; }
		IObservable<EventModelsCollection> ObsEventsCollection { get; }
		IObservable<Unit> ObserveAnalyticsConfigured { get; }
	}
}
