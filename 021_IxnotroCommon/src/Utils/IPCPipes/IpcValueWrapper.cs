/*
 * Holds one settable value; the parameterless constructor leaves Value at the default of its type.
 */
namespace Ixnotro.Common.Utils.IPCPipes
{
    public class IpcValueWrapper<T>
    {
        public T Value { get; set; }

        public IpcValueWrapper()
        {
        }

        public IpcValueWrapper(T val)
        {
            Value = val;
        }

    }
}
