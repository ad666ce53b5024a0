/*
 * Declares a class holding only a private, empty Match method whose parameters name four layout
 * result cases.
 */
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.PanelVideoChannels.Models;
using System;
using UtilsCommon;

namespace DravoDor.PanelVideoChannels.ViewModels
{
	internal class LayoutResults
	{
		private void Match(SwapModel swap, ChanIdValueRecord<Guid> showVideoArchive, Id<ICoreChannelConfigModel> doubleClick, Id<ICoreChannelConfigModel> remove)
		{
		}
	}
}
