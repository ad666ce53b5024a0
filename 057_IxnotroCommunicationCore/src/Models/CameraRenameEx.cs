/*
 * Converts a CameraRename into a RequestCameraRename by copying ChannelId into channel_id and Name
 * into name. The request class holds only those two string properties.
 */
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Core.Models
{
	public static class CameraRenameEx
	{
		public static RequestCameraRename Convert(this CameraRename self)
		{
			return new RequestCameraRename
			{
				channel_id = self.ChannelId,
				name = self.Name
			};
		}
	}

	public class RequestCameraRename
	{
		public string channel_id { get; set; }		
		public string name { get; set; }		
	}
}
