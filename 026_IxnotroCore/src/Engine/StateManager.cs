/*
 * Turns channel state updates from the host into ChannelStates tagged with this channel's id. The
 * latest host value is kept in a one-item replay subject, and results are delivered on a scheduler
 * owned by this instance. Disposal releases the scheduler and the host subscription together.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;


namespace Ixnotro.Core.Engine
{
    public class StateManager : DisposableBase
    {
        readonly Id<ICoreChannelConfigModel> _id;
        readonly EventLoopScheduler _playerCtx;

        /// <summary>
        /// StateManager constructor
        /// </summary>
        public StateManager(Id<ICoreChannelConfigModel> id, IChannelStateHost stateHost)
        {
            _id = id;
            // The scheduler is registered with _disposable so it is disposed together with the
            // host subscription; _disposable is already set here because field initializers run
            // before the constructor body.
            _playerCtx = _disposable.AddNew(new EventLoopScheduler());
            
            // Buffer size 1 keeps only the latest host state, so a later subscriber still receives
            // the current value.
            var stateSubj = new ReplaySubject<global::Player.Contracts.VideoStateModel>(1);
            stateHost.ObserveChannelState
                .Subscribe(
                    i =>
                    {
                        stateSubj.OnNext(i);
                    }, e => e.Log(), 
                    _disposable);
            
            ObservePlayerState = stateSubj.Select(
                    i =>
                    {
                        var s = new ChannelState(i.State, i.Note);
                        return new ChannelStates(id, s);
                    },
                    e => e.Log())
                .ReplayShare()
                .ObserveOnSafe(_playerCtx);
        }

        private CompositeTrack _disposable = new CompositeTrack();


        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _disposable.Dispose();
        }

        #region public Rx

        public IObservable<ChannelStates> ObservePlayerState { get; }

        #endregion
    }
}
