/*
 * An internal class with no members.
 */
namespace Ixnotro.Communication.Core.Models
{
	class RequestEventTypes
	{
	}
}
