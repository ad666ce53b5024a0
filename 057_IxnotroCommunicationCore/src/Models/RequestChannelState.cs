/*
 * Request shape with one ChannelStateInfo per string key, an average CPU figure and a
 * not_key_frame flag. Each entry's options default to a new empty object; states itself starts
 * null.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Core.Models
{
	public class RequestChannelState
	{
		public class ChannelStateInfo
		{
			public int state { get; set; }
			public object options { get; set; }= new object();
		}

		public RequestChannelState() { }

		public Dictionary<string, ChannelStateInfo> states { get; set; }

		public int avg_cpu { get; set; }

		public bool not_key_frame { get; set; }
	}
}
