/*
 * Notification item that lists the names of the channels named in a duplicate notice and keeps
 * them current. Each model pushed into the replay subject is turned into its channel ids and then
 * into one name stream per known channel. Those streams are combined, and Switch drops the
 * previous model's streams. Each combined list replaces Channels on the captured context. Update
 * pushes new models, and Dispose ends the subscription.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using Loggers;
using NotificationService.Contract;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace PanelNotify.ViewModels.Notifications
{
    public class DuplicateNotifyViewModel : NotificationViewModel
    {
        public ObservableRangeCollection<string> Channels { get; }
        /// <summary>
        /// Holds only the latest model, which feeds the pipeline below.
        /// </summary>
        private readonly ISubject<DuplicateNotifyModel> _subjModels = new ReplaySubject<DuplicateNotifyModel>(1);
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public DuplicateNotifyViewModel(DuplicateNotifyModel model, ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
            : base(model.Id)
        {
            Channels = new ObservableRangeCollection<string>();
            _subjModels
                .Select(m => m.Channels, e => e.Log())
                .Select(ch => ch.Select(i => engine.GetVideoChannel(new Id<ICoreChannelConfigModel>(i.ToString()))?.ObserveName, e => e.Log()).Where(i => i != null).CombineLatest())
                .Switch()
                .ObserveOnSafe(SynchronizationContext.Current)
                .Subscribe(it =>
                {
                    // The whole list is replaced on each emission rather than diffed.
                    Channels.Clear();
                    Channels.AddCollection(it);
                }, e => e.Log(), _disposables);
            // The first model is pushed after the subscription exists, so the first list comes
            // from it.
            _subjModels.OnNext(model);
        }

        public override void UpdatePermissions(LocationPermissionFlags[] permissions)
        {
            base.UpdatePermissions(permissions);
        }

        public override void Update(NotifyModel model)
        {
            _subjModels.OnNext(model as DuplicateNotifyModel);
        }

        public override void Dispose()
        {
            _disposables.Dispose();
            base.Dispose();
        }
    }
}
