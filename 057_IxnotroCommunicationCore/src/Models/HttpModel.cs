/*
 * Read-only pair of a base address and base headers, which each cloud service passes into the
 * message it builds.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Core.Models
{
	public class HttpModel
	{
		public string BaseAddress { get; }

		public IReadOnlyDictionary<string, string> BaseHeaders { get; }

		public HttpModel(string baseAddress, IReadOnlyDictionary<string, string> baseHeaders)
		{
			BaseAddress = baseAddress;
			BaseHeaders = baseHeaders;
		}
	}
}
