/*
 * Carries a dropped channel's id and, optionally, the grid cell it was dropped on. The
 * constructors without a cell set Column and Row to 0 and HasPosition to false, so readers must
 * check HasPosition before trusting the cell. CustomLayoutMapper.AddPanel uses HasPosition to
 * choose between the given cell and the first free one.
 */
using Ixnotro.Common.Types;
using DravoDor.Configs;

using UtilsCommon;

namespace DravoDor.Utils
{
    public class DropOnGridData
    {
        public int Column { get; }
        public int Row { get; }
        public Id<ICoreChannelConfigModel> ChannelId { get; }
        public bool HasPosition { get; }
        public DropOnGridData(string channelId, int column, int row) : this(new Id<ICoreChannelConfigModel>(channelId), column, row, true) { }

        public DropOnGridData(string channelId) : this(new Id<ICoreChannelConfigModel>(channelId), 0,0, false) { }

        public DropOnGridData(Id<ICoreChannelConfigModel> channelId) : this(channelId, 0,0, false) { }

        protected DropOnGridData(Id<ICoreChannelConfigModel> channelId, int column, int row, bool haspos)
        {
            this.HasPosition = haspos;
            Column = column;
            Row = row;
            ChannelId = channelId;
        }
    }
}
