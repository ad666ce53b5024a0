/*
 * Holds the state of the video panel settings window: the chosen layout type, the chosen player
 * type and the idle timeout. The constructor builds fixed item lists, and all items of one kind
 * share a single command. Start merges the two config streams and both commands into one stream of
 * skip results. Config updates set the selected value and mark the matching item. Command
 * invocations change only the selected value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Resources.Defines;
using DravoDor.Configs;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.Results;
using DravoDor.Config;
using Ixnotro.Common.Configs;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = DravoDor.Results.VideoPanelSettingsViewModel.Result;

namespace DravoDor.PanelVideoChannels.PanelsSettings.ViewModels
{
    /// <summary>
    /// Вьюмодель для окна настроек видео панели
    /// </summary>
    /// <seealso cref="DependencyObject" />
    public class VideoPanelSettingsViewModel : DependencyObject
    {
        /// <summary>
        /// Backing dependency property for IdleTimeout. Start writes it from the UI config, so
        /// bindings see each update.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IdleTimeoutProperty = UtilsWpf.PropDpEx.Register(nameof(IdleTimeout));

        /// <summary>
        /// Тип макета видеопанели
        /// </summary>
        public VideoLayoutsTypes SelectedLayout { get; protected set; }

        /// <summary>
        /// Плеер
        /// </summary>
        public PlayerType SelectedPlayer { get; protected set; }

        /// <summary>
        /// Команда для выбора макета
        /// </summary>
        public IObservableCommand<VideoLayoutsTypes> SelectLayoutCommand { get; }

        /// <summary>
        /// Команда выбора плеера
        /// </summary>
        public IObservableCommand<PlayerType> SelectPlayerCommand { get; }

        /// <summary>
        /// Список макетов
        /// </summary>
        public ICollection<VideoLayoutsTypeViewModel> LayoutTypes { get; }

        /// <summary>
        /// Список плееров
        /// </summary>
        public ICollection<PlayerTypeViewModel> PlayerTypes { get; }


        /// <summary>
        /// Reads and writes go through the dependency property system, so they must happen on the
        /// thread that owns this object. This is why Start moves config notifications to the
        /// captured synchronization context.
        /// </summary>
        public int IdleTimeout { get => (int)GetValue(IdleTimeoutProperty); set => SetValue(IdleTimeoutProperty, value); }


        /// <summary>
        /// Конструктор
        /// </summary>
        public VideoPanelSettingsViewModel()
        {
            // One command is created per kind and handed to every item, so a press on any item
            // reaches the single stream merged in Start.
            SelectLayoutCommand = new SubjectCommand<VideoLayoutsTypes>();
            SelectPlayerCommand = new SubjectCommand<PlayerType>();
            // Only two layout items exist, Default and Custom. Any other layout value from config
            // leaves both items unselected.
            LayoutTypes = new List<VideoLayoutsTypeViewModel>
            {
                new VideoLayoutsTypeViewModel(VideoLayoutsTypes.Default, SelectLayoutCommand),
                new VideoLayoutsTypeViewModel(VideoLayoutsTypes.Custom, SelectLayoutCommand)
            };
            PlayerTypes = new List<PlayerTypeViewModel>
            {
                new PlayerTypeViewModel(PlayerType.Gstreamer, SelectPlayerCommand),
                new PlayerTypeViewModel(PlayerType.Libvlc, SelectPlayerCommand)
            };
        }

        void Match(VideoLayoutsTypes setPanelType, PlayerType setPlayerType)
        {
        }

        /// <summary>
        /// Must be called on the UI thread, because SynchronizationContext.Current is read at call
        /// time and used to deliver both config streams there.
        /// </summary>
        internal IObservable<Result> Start(IObservable<ConfigsPair<VideoPanelConfigModel>> observeConfig, IObservable<ConfigsPair<UiConfigModel>> observeUiConfig)
        {
            var config = observeConfig.ObserveOn(SynchronizationContext.Current).DoSafe(conf =>
            {
                SelectedLayout = conf.Current.VideoPanelsType;
                // Marks the item whose type equals the config's layout and clears the rest. With
                // Custom in config, Default gets false and Custom gets true. Errors for single
                // items are logged, not rethrown.
                LayoutTypes.ForEach(l => l.Selected = l.LayoutType == SelectedLayout, e => LoggerEx.Log(e));
            }, e => LoggerEx.Log(e));

            var configUi = observeUiConfig.ObserveOn(SynchronizationContext.Current).DoSafe(conf =>
            {
                SelectedPlayer = conf.Current.PlayerType;
                // The timeout is copied as is from the UI config, with no range check here.
                IdleTimeout = conf.Current.IdleTimeout;
                PlayerTypes.ForEach(l => l.Selected = l.PlayerType == SelectedPlayer, e => LoggerEx.Log(e));
            }, e => LoggerEx.Log(e));
            // All four sources map to SkipReturn, so the caller gets one result for every config
            // update or selection but no value to act on. The real effect is the state changed
            // inside each handler.
            return Result.Merge(
                    config.Select(_ => Result.SkipReturn()),
                    configUi.Select(_ => Result.SkipReturn()),
                    SelectLayoutCommand.Select(i =>
                    {
                        // Only the selected value changes here. The items' Selected flags change
                        // only when the layout config stream emits again.
                        SelectedLayout = i;
                        return Result.SkipReturn();
                    }),
                    SelectPlayerCommand.Select(i =>
                    {
                        // As with layouts, the player items' Selected flags are updated only by
                        // the UI config, not by this command.
                        SelectedPlayer = i;
                        return Result.SkipReturn();
                    })
                );
        }

        /// <summary>
        /// Класс для отображения макета видеопанели
        /// </summary>
        /// <seealso cref="DependencyObject" />
        public class VideoLayoutsTypeViewModel : DependencyObject
        {
            /// <summary>
            /// Per-item flag the view binds to in order to show which layout is current. It is set
            /// from Start, not by this class.
            /// </summary>
            public static readonly DependencyProperty SelectedProperty = PropDpEx.Register(nameof(Selected));
            /// <summary>
            /// Выбран ли данный тип
            /// </summary>
            public bool Selected { get => (bool)GetValue(SelectedProperty); set => SetValue(SelectedProperty, value); }

            /// <summary>
            /// Наименование типа
            /// </summary>
            public string Name => $"{LayoutType}";

            /// <summary>
            /// Тип макета
            /// </summary>
            public VideoLayoutsTypes LayoutType { get; }

            /// <summary>
            /// Команда для выбора макета
            /// </summary>
            public IObservableCommand<VideoLayoutsTypes> SelectLayoutCommand { get; }

            /// <summary>
            /// The shared command is stored so the item's view can invoke it with this item's
            /// LayoutType.
            /// </summary>
            public VideoLayoutsTypeViewModel(VideoLayoutsTypes ltype, IObservableCommand<VideoLayoutsTypes> selectLayoutCommand)
            {
                LayoutType = ltype;
                SelectLayoutCommand = selectLayoutCommand;
            }
        }

        /// <summary>
        /// Класс для отображения типа плеера
        /// </summary>
        /// <seealso cref="DependencyObject" />
        public class PlayerTypeViewModel : DependencyObject
        {
            public static readonly DependencyProperty SelectedProperty = PropDpEx.Register(nameof(Selected));
            /// <summary>
            /// Выбран ли данный тип
            /// </summary>
            public bool Selected { get => (bool)GetValue(SelectedProperty); set => SetValue(SelectedProperty, value); }

            /// <summary>
            /// Наименование типа
            /// </summary>
            public string Name => (string)Application.Current.TryFindResource(PlayerType.ToString());

            /// <summary>
            /// Тип
            /// </summary>
            public PlayerType PlayerType { get; }

            /// <summary>
            /// Команда выбора плеера
            /// </summary>
            public IObservableCommand<PlayerType> SelectPlayerCommand { get; }

            /// <summary>
            /// Name is looked up on each read from application resources keyed by the player type's
            /// enum name, so it is null when no such resource exists.
            /// </summary>
            public PlayerTypeViewModel(PlayerType ltype, IObservableCommand<PlayerType> selectPlayerCommand)
            {
                PlayerType = ltype;
                SelectPlayerCommand = selectPlayerCommand;
            }
        }
    }
}
