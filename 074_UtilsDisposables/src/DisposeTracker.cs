/*
 * Debug-only registry of live disposables keyed by GetHashCode. Each entry holds the type name and
 * a stack trace cut to MaxStackSize characters. Register, UnRegister and Verify are
 * Conditional("DEBUG"), so calls to them are dropped in other builds. Verify appends the entry of
 * a still-registered object to a text file and ignores write failures.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;

namespace UtilsDisposables;

public static class DisposeTracker
{
    private static readonly ConcurrentDictionary<int, Tuple<string, string>> Map = new ConcurrentDictionary<int, Tuple<string, string>>();
    private const int MaxStackSize = 2048;

    [Conditional("DEBUG")]
    public static void Register(IDisposable o)
    {
        var trace = Environment.StackTrace;
        Map[o.GetHashCode()] = new Tuple<string, string>(o.GetType().Name, trace.Substring(0, Math.Min(MaxStackSize, trace.Length)));
    }

    [Conditional("DEBUG")]
    public static void UnRegister(IDisposable o)
    {
        Map.TryRemove(o.GetHashCode(), out var item);
    }

    [Conditional("DEBUG")]
    public static void Verify(IDisposable o, string info)
    {
        Map.TryGetValue(o.GetHashCode(), out var item);

        if (item == null) return;
        try
        {
            File.AppendAllLines(@"d:\!DISPOSE.TXT", new[] { @"name = " + item.Item1 + @"  dat: " + item.Item2 });
        }
        catch { }

        return;
    }
    public static void LogDoubleDispose(IDisposable o)
    {

    }
}
