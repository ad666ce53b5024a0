/*
 * Builds the shared names that pair a sender with a receiver. Both sides pass the same channel id
 * and endpoint, so they get the same mapping, mutex and event names, which differ only by suffix.
 */
using System;
using UtilsCommon;

namespace Ixnotro.Common.Utils.IPCPipes
{
    public static class MemoryPipeUtils
    {
        public static char SeparateChar = '¶';

        public static string Separator => "[STOP]";

        public static string GetPipeName(string chanelId, string endpoint)
        {
            return $"{chanelId.GenerateId()}_{endpoint}_pipe";
        }

        public static string GetMutexName(string chanelId, string endpoint)
        {
            return $"{chanelId.GenerateId()}_{endpoint}_sync";
        }

        public static string GetEventName(string chanelId, string endpoint)
        {
            return $"{chanelId.GenerateId()}_{endpoint}_event";
        }

        /// <summary>
        /// Reads BufferSize from an IpcAttributes on the member; a member without one gives -1.
        /// </summary>
        public static long GetBufferSize(System.Reflection.MemberInfo inf)
        {
            var p = Attribute.GetCustomAttribute(inf, typeof(IpcAttributes)) as IpcAttributes;
            return p?.BufferSize ?? -1;
        }

    }
}
