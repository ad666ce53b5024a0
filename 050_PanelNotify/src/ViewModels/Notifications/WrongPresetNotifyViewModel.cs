/*
 * Backs a notification view with three things: a channel name, a list of report links and a
 * command that asks the engine's video channel to open its analytics profile settings. The name is
 * kept current by subscribing to the channel's name stream. The links are rebuilt whenever Update
 * receives a new model. The subscription lives in a composite tracker that Dispose releases.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui;
using Ixnotro.Core.Interfaces;
using Microsoft.Expression.Interactivity.Core;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace PanelNotify.ViewModels.Notifications
{
    public class WrongPresetNotifyViewModel : NotificationViewModel
    {
        public static readonly DependencyProperty ChannelNameProperty =
          PropDpEx.Register<WrongPresetNotifyViewModel, string>(nameof(ChannelName));

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public string ChannelName
        {
            get { return (string)GetValue(ChannelNameProperty); }
            set { SetValue(ChannelNameProperty, value); }
        }

        public bool ShowButton { get; }

        public ICommand ChangeSettingsCommand { get; }

        public ObservableRangeCollection<LinkModel> Links { get; }

        public WrongPresetNotifyViewModel(WrongPresetNotifyModel model, ILorvetiaEngine engine) : base(model.Id)
        {
            Loggers.LoggerEx.Log($"WRONG PRESEN VIEW MODEL. Supports AI: {model.SupportAi}");

            ShowButton = model.SupportAi;

            // Shows the raw channel id until the name stream delivers a name.
            ChannelName = model?.ChanId;
            // If no channel is found, chan is null, so the id stays as the name and the command
            // does nothing.
            var chan = engine.GetVideoChannel(Id<ICoreChannelConfigModel>.NewId(model.ChanId));
                // Name updates are marshalled to the context captured at construction, and the
                // subscription is tracked for disposal.
                chan?.ObserveName.ObserveOnSafe(SynchronizationContext.Current).Subscribe(
                    it => this.ChannelName = it,
                    e => Loggers.LoggerEx.Log(e),
                    _disposables);

            var links = model?.Reports?.Select(it => new LinkModel(it.ToString()));
            // Each report becomes a link through its ToString text, and an absent list gives an
            // empty collection.
            Links = new ObservableRangeCollection<LinkModel>(links ?? new LinkModel[0]);
            ChangeSettingsCommand = new ActionCommand(() => chan?.RequestChannelSettings(0, SettingsType.AnalyticsProfiles));
        }

        public override void Update(NotifyModel m)
        {
            var model = m as WrongPresetNotifyModel;
            this.Links.Clear();
            // Refills the existing collection rather than replacing it, so bound views keep the
            // same instance; a model of another type leaves it empty.
            this.Links.AddCollection(model?.Reports?.Select(it => new LinkModel(it.ToString())).ToArray() ?? new LinkModel[0]);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Ends the channel name subscription.
            _disposables.Dispose();
        }
    }
}
