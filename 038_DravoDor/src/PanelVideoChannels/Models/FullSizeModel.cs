using DravoDor.PanelVideoChannels.ViewModels;

namespace DravoDor.PanelVideoChannels.Models
{
    /// <summary>
    /// Модель для показа видеоканала на весь экран
    /// </summary>
    public class FullSizeModel
    {
        /// <summary>
        /// Вьюмодель видеопанели
        /// </summary>
        public VideoPanelViewModel VideoPanelViewModel { get; }

        /// <summary>
        /// Handle контейнера видеопанели
        /// </summary>
        public long HostHandle { get; }

        #region Constructor (public)

        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="videoPanelViewModel">Вьюмодель видеопанели</param>
        /// <param name="hostHandle">Handle контейнера видеопанели</param>
        public FullSizeModel(VideoPanelViewModel videoPanelViewModel, long hostHandle)
        {
            // Ties the panel's view model to its host's handle, stored as a long.
            VideoPanelViewModel = videoPanelViewModel;
            // Taken as given and never checked for zero here.
            HostHandle = hostHandle;
        }

        #endregion
    }
}
