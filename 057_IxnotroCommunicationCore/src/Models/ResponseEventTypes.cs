/*
 * Response shape with a code, a message and an int array result, which EventTypesService reads.
 */
namespace Ixnotro.Communication.Core.Models
{
	public class ResponseEventTypes
	{
		public int code { get; set; }
		public string msg { get; set; }
		public int[] result { get; set; }
	}
}
