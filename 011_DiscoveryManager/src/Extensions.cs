/*
 * Provides extension helpers: logging of strings and exceptions tagged with the calling member,
 * line and file name, an Rx Finally whose cleanup cannot throw, and a cast bound at run time. The
 * logging overloads return their input, so a call can sit inside an expression.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using DiscoveryManagerContract;
using System.IO;
using Microsoft.CSharp.RuntimeBinder;

namespace DiscoveryManager
{
    internal static class Extensions
    {
        /// <summary>
        /// The compiler fills in the caller attributes at each call site, so callers pass only the
        /// message; FileInfo.Name trims the caller's path to the bare file name.
        /// </summary>
        public static string LogConsole(this string msg
                                        , [CallerMemberName] string member = ""
                                        , [CallerFilePath] string filepath = ""
                                        , [CallerLineNumber] int num = 0)
        {
            FileInfo info = new FileInfo(filepath);
            global::DiscoveryManager.LogConsole.Console(string.Format("{0} : {1}  {2}  {3}",
                                               msg, member, num, info.Name));

            return msg;
        }

        public static Exception LogConsole(this Exception err
                                           , [CallerMemberName] string member = ""
                                           , [CallerFilePath] string filepath = ""
                                           , [CallerLineNumber] int num = 0)
        {
            FileInfo info = new FileInfo(filepath);
            global::DiscoveryManager.LogConsole.Console(err, string.Format(" : {0}  {1}  {2}",
                                                       member, num, info.Name));

            return err;
        }

        public static IObservable<T> FinallySafe<T>(this IObservable<T> source
          , Action act
          , Action<Exception> onErr)
        {
            return source.Finally(() =>
            {
                // A throw inside a Finally callback would escape the Rx pipeline, so failures of
                // act are handed to onErr instead.
                try { act?.Invoke(); }
                catch (Exception e) { onErr?.Invoke(e); }
            });
        }

        public static R ToType<R>(this object self) =>
              Cast<R>(self);
        private static R Cast<R>(object v)
        {
            // Casting through dynamic binds the conversion at run time against the actual type of
            // v, so conversions unknown at compile time can apply; a failed bind throws
            // RuntimeBinderException.
            return (R)((dynamic)v);
        }
    }
}
