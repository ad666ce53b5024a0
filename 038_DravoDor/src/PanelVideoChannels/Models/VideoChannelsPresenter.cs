using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelVideoChannels.ViewModels;
using DravoDor.PanelVideoChannels.Views.Controls;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.PanelVideoChannels.Models
{
    /// <summary>
    /// Презентаци для работы с видеоканалами
    /// </summary>
    public class VideoChannelsPresenter
    {
        #region Классы

        /// <summary>
        /// Одна запись о раскладке видеоканалов 
        /// </summary>
        public class LayoutRecord
        {
            /// <summary>
            /// Видеоканалы
            /// </summary>
            public IVideoChannel[] VideoChannels { get; }

            /// <summary>
            /// Конфигурация раскладки
            /// </summary>
            public VideoPanelConfigModel Config { get; }

            #region Constructor (public)

            /// <summary>
            /// Конструктор 
            /// </summary>
            /// <param name="videoChannels">Видеоканалы</param>
            /// <param name="config">Конфигурация раскладки</param>
            public LayoutRecord(IVideoChannel[] videoChannels, VideoPanelConfigModel config)
            {
                // Holds the array as given. Changes made through another reference to it show up
                // here.
                VideoChannels = videoChannels;
                // Held as given, so any change to this config object made elsewhere shows up here.
                Config = config;
            }

            #endregion
        }

        #endregion
    }
}
