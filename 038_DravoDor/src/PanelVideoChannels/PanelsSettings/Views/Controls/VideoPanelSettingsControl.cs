using System.Windows.Controls;

namespace DravoDor.PanelVideoChannels.PanelsSettings.Views.Controls
{
    /// <summary>
    /// Пользовательский контрол
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    internal class VideoPanelSettingsControl : UserControl
    {
        #region Constructor (public)

        /// <summary>
        /// Конструктор
        /// </summary>
        public VideoPanelSettingsControl()
        {
        }

        #endregion
    }
}
