/*
 * Exposes recording status updates as an observable stream.
 */
using System;
using Ixnotro.Common.Contracts;
using Ixnotro.Common.Types;

namespace Player.Pipe.PlayerPipes
{
	public interface IRecordingHost
	{
		IObservable<RecordingStatusModel> ObserveRecordingState { get; }
	}
}
