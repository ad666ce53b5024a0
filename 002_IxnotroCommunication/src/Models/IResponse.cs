/*
 * Exposes one ResponseCodes value as the outcome of a response.
 */
using Ixnotro.Communication.Messages;

namespace Ixnotro.Communication.Models
{
    public interface IResponse
    {
        ResponseCodes Code { get; }
    }
}
