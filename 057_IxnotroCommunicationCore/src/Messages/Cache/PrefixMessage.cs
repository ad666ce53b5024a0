/*
 * Pairs a cache time prefix with its message name.
 */
namespace Ixnotro.Communication.Core.Messages.Cache
{
    public struct PrefixMessage
    {
        public long Prefix;
        public string Name;

        public PrefixMessage(long pref, string name)
        {
            Prefix = pref;
            Name = name;
        }
    }
}
