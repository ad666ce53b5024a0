/*
 * Declares Utils, an internal class with no members.
 */
namespace DiscoveryManager
{
    class Utils
    {
    }
}
