/*
 * One action offered by a notification: its kind, a resource key for its label, and its command
 * text.
 */
namespace Ixnotro.Core.Interfaces
{
    public class CommandModel
    {
        public int InternalType { get; set; }
        public string ResKey { get; set; }
        public CommandType cType { get; set; }
        public string Command { get; set; }
    }
}
