/*
 * Lets callers request a snapshot and receive its bytes as an observable.
 */
using System;
using Ixnotro.Common.Contracts;

namespace Player.Pipe.PlayerPipes
{
	public interface ISnapshotModule
	{
        void RequestSnapshot();
        IObservable<byte[]> ObserveSnapshot { get; }
	}
}
