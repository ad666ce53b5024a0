/*
 * Immutable pair of a base address and base headers that each service shown here passes into the
 * messages it builds.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Models
{
    public class HttpModel
    {
        public HttpModel(string baseAddress, IReadOnlyDictionary<string, string> baseHeaders)
        {
            BaseAddress = baseAddress;
            BaseHeaders = baseHeaders;
        }

        public string BaseAddress { get; }

        public IReadOnlyDictionary<string, string> BaseHeaders { get; }
    }
}
