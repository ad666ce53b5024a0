using System;
using Ixnotro.Common.Types;
using UtilsCommon;

namespace DravoDor.PanelVideoChannels.Models
{
    /// <summary>
    /// Модель для создания видеопанели
    /// </summary>
    public class CreatePanelModel
    {
        /// <summary>
        /// Id видеоканала
        /// </summary>
        public Id<ICoreChannelConfigModel> CoreChannelId { get; }

        /// <summary>
        /// Дата/время создания
        /// </summary>
        public DateTime CreateTime { get; }

        /// <summary>
        /// Xl
        /// </summary>
        public int PosX { get; }

        /// <summary>
        /// Y
        /// </summary>
        public int PosY { get; }

        #region Constructor (public)

        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="id">Id видеоканала</param>
        /// <param name="createTime">Дата/время создания</param>
        /// <param name="posX">Xl</param>
        /// <param name="posY">Y</param>
        public CreatePanelModel(Id<ICoreChannelConfigModel> id, DateTime createTime, int posX, int posY)
        {
            // No range check on the position: values outside the grid are accepted as they are.
            CoreChannelId = id;
            PosX = posX;
            PosY = posY;
            // Stored as given. This class neither sets nor reads the time itself.
            CreateTime = createTime;
        }

        #endregion
    }
}
