using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Records;
using Ixnotro.Core.Interfaces;

namespace Ixnotro.Tests.Fakes
{
    /// <summary>
    /// The engine as the service parts see it: a channel collection, and the setters the cloud
    /// drives, each recorded on Calls as (member name, argument).
    /// </summary>
    public sealed class FakeEngine : IServiceLorvetiaEngine
    {
        public FakeEngine(params IVideoChannel[] channels) => Channels.OnNext(channels);

        public readonly ReplaySubject<IVideoChannel[]> Channels = new ReplaySubject<IVideoChannel[]>(1);
        public readonly ReplaySubject<(string Call, object Arg)> Calls = new ReplaySubject<(string, object)>();

        public IObservable<IVideoChannel[]> ObserveCollectionChanged => Channels;
        public IObservable<Unit> ObserveInitialized => Observable.Return(Unit.Default);

        /// <summary>The first argument the engine got through the named member.</summary>
        public IObservable<T> Called<T>(string call) => Calls.Where(c => c.Call == call).Select(c => (T)c.Arg).FirstAsync();

        public void SetPermissions(StringValueRecord<int>[] p) => Calls.OnNext((nameof(SetPermissions), p));
        public void SetLocationPermissions(uint p) => Calls.OnNext((nameof(SetLocationPermissions), p));
        public void SetUiPassword(uint i) => Calls.OnNext((nameof(SetUiPassword), i));
        public void SetLocationName(string i) => Calls.OnNext((nameof(SetLocationName), i));
        public void LogOut() => Calls.OnNext((nameof(LogOut), null));
    }
}
