/*
 * Response shape with a code, a message and a string-to-int result map, which PaymentService
 * reads.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Core.Models
{
	public class ResponseChannelPayment
	{
		public int code { get; set; }
		public string msg { get; set; }
		public Dictionary<string, int> result { get; set; }
	}
}
