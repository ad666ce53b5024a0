/*
 * Marks a method with a buffer size; an unmarked member gives -1 from GetBufferSize.
 */
using System;

namespace Ixnotro.Common.Utils.IPCPipes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class IpcAttributes :Attribute
    {
        public int BufferSize { get; set; }
    }
}
