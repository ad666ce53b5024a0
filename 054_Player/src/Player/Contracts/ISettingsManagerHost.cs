/*
 * Declares how settings results go to a host: channel info, storage, recording and analytics
 * models, the user-configured flag and host address changes.
 */
using System;
using Ixnotro.Common.Models;

namespace Player.Contracts
{
	public interface ISettingsManagerHost
	{
		void SendInfoModel(ChannelInfoModel inf);
		void SendUserConfigured(bool b);
		void SendSetAnalyticsModel(AnalyticsModel getAnalyticsModel);
		void SendSetPresetModel(AnalyticsInfoModel model);
		void SendStorageModel(ChannelStorageModel conf);
		void SendRecordModel(ChannelRecordingModel rec);
		void SendHostAddress(Uri uri, Uri changedUri);
	}
}
