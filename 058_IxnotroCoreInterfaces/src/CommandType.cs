/*
 * The kinds of action a CommandModel can carry through its cType property.
 */
namespace Ixnotro.Core.Interfaces
{
    public enum CommandType
    {
        CMD,
        LINK,
        CHANNEL_SETTINGS,
        COMMON_SETTINGS
    }
}
