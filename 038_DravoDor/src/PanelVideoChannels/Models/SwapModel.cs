/*
 * Immutable pair of two video channel identifiers, set once in the constructor and exposed
 * read-only, for swapping two channels.
 */
using Ixnotro.Common.Types;
using UtilsCommon;

namespace DravoDor.PanelVideoChannels.Models
{
    public class SwapModel
    {
        /// <summary>
        /// Первый видеоканал
        /// </summary>
        public Id<ICoreChannelConfigModel> Chan1 { get; }

        /// <summary>
        /// Второй видеоканал
        /// </summary>
        public Id<ICoreChannelConfigModel> Chan2 { get; }

        /// <summary>
        /// Arguments are kept in order: Chan1 is the first channel and Chan2 the second.
        /// </summary>
        public SwapModel(Id<ICoreChannelConfigModel> chan1, Id<ICoreChannelConfigModel> chan2)
        {
            Chan1 = chan1;
            Chan2 = chan2;
        }
    }
}
