/*
 * Helpers shared by the pipe classes: converting an int to and from four bytes or two UTF-16 chars
 * in the machine's BitConverter byte order, and deriving pipe, mutex and event names by appending
 * a fixed suffix to an endpoint name.
 */
using System;
using System.Linq;

namespace UtilsIPC;

public static class MemoryPipeUtils
{
    public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";    
    
    /// <summary>
    /// Splits the four bytes into two chars, bytes 0-1 and 2-3; on a little-endian machine 65
    /// becomes a char of value 65 followed by a char of value 0, and ConvertToInt(char[]) turns
    /// that back into 65.
    /// </summary>
    public static char[] ConvertToChars(int value)
    {
        var bytes = BitConverter.GetBytes(value);
        return [
            BitConverter.ToChar(bytes, 0),
            BitConverter.ToChar(bytes, 2)];
    }
    public static byte[] ConvertToBytes(int value)
    {
        return BitConverter.GetBytes(value);
    }
    /// <summary>
    /// Reads only the first four bytes; a shorter array throws.
    /// </summary>
    public static int ConvertToInt(byte[] chrs)
    {
        return BitConverter.ToInt32(chrs, 0);
    }
    public static int ConvertToInt(char[] chrs)
    {
        return BitConverter
            .ToInt32([.. (new[]
                {
                    BitConverter.GetBytes(chrs[0]),
                    BitConverter.GetBytes(chrs[1])
                })
                .SelectMany(i => i)], 0);        
    }

    public static string GetPipeName(string endpoint) => endpoint + "_pipe";
    public static string GetMutexName(string endpoint) => endpoint + "_sync";
    public static string GetEventName(string endpoint) => endpoint + "_event";
}
