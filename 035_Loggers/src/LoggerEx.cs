/*
 * Extension methods that build a log line from an exception or a value plus the caller's file,
 * member and line, hand it to Logger.Log, and return their input unchanged so a call can sit
 * inside a throw or return. LogChannel picks its logger by id and LogFrame by the exact key "log".
 * Most others pick it by the type of the calling method, found through StackTrace(1). Null values
 * are returned without writing anything.
 */
namespace Loggers
{
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    public static class LoggerEx
    {
        /// <summary>
        /// Log the <c>Exception</c> into the logger of the given id
        /// </summary>
        public static Exception LogChannel(this Exception extErr, string id, string pref = null, [CallerMemberName] string caller = "", [CallerLineNumber] int ln = 0)
        {
            try
            {
                // StackTrace(1) skips LogChannel, so frame 0 is its caller; here that type name
                // only labels the message.
                var callingFunction = new StackTrace(1).GetFrame(0)?.GetMethod()?.DeclaringType?.FullName;
                // The id goes through prefix matching, so an unknown id lands in CommonLog.
                var logger = Logger.GetLogger(id);
                // Layout is the exception text, then pref (an empty line when null), then
                // Type.Member:Ln n.
                var msg = $"{extErr}{Environment.NewLine}{pref}{Environment.NewLine}{callingFunction}.{caller}:Ln {ln}";
                Logger.Log(logger, msg, Logger.Level.Error);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            // Returning the same exception lets callers write throw err.LogChannel("db");.
            return extErr;
        }

        /// <summary>
        /// Log the <c>Exception</c>
        /// </summary>
        public static Exception Log(this Exception extErr, string pref = null, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0)
        {
            caller = LogUtils.GetFileName(caller);
            try
            {
                var callingFunction = new StackTrace(1).GetFrame(0)?.GetMethod()?.DeclaringType?.FullName;
                var logger = Logger.GetLogger(callingFunction);
                // Here caller already holds the label, so it is wrapped twice. For example,
                // "/src/Foo.cs" ends as "[  [__Foo.cs__]" followed by underscores up to 40
                // characters.
                var msg = $"{extErr}{Environment.NewLine}{pref}{Environment.NewLine}{LogUtils.GetFileName(caller)}:Ln {ln}";
                Logger.Log(logger, msg, Logger.Level.Error);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // When logging fails, both the logging error and the original exception are
                // printed, so neither is lost.
                Console.WriteLine(extErr);
            }
            return extErr;
        }

        /// <summary>
        /// Use only in Debug Mode !!!
        /// </summary>
        public static T LogDebug1<T>(this T self, [CallerFilePath] string Caller = "", [CallerLineNumber] int ln = 0)
        {
            Caller = LogUtils.GetFileName(Caller);

            try
            {
                // No log is written on either path; the value comes back unchanged.
                if (self == null)
                {
                    return self;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("LOGGER EXCEPTION" + Environment.NewLine + e.Message);
            }
            return self;
        }

        public static T Log<T>(this T self, string msg = "", [CallerFilePath] string Caller = "", [CallerLineNumber] int ln = 0)
        {
            Caller = LogUtils.GetFileName(Caller);
            try
            {
                if (self == null)
                {
                    return self;
                }

                var callingFunction = new StackTrace(1)
                    .GetFrame(0)?.GetMethod()?.DeclaringType?.FullName;

                var message = $"{Caller}:Ln {ln,5} : {msg}{self}";

                Logger.Log(Logger.GetLogger(callingFunction), message, Logger.Level.Info);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return self;
        }

        /// <summary>
        /// Same as Log(Exception): the error goes to the caller's log at Error level.
        /// </summary>
        public static Exception LogError(this Exception err, string msg = null, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0)
            => WriteError(err, msg, caller, ln, new StackTrace(1).GetFrame(0)?.GetMethod()?.DeclaringType?.FullName);

        /// <summary>
        /// LogE and LogEx match LogError. StackTrace(1) runs inside each of them, so frame 0 is the
        /// code that called it, not WriteError.
        /// </summary>
        public static Exception LogE(this Exception err, string msg = null, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0)
            => WriteError(err, msg, caller, ln, new StackTrace(1).GetFrame(0)?.GetMethod()?.DeclaringType?.FullName);

        public static Exception LogEx(this Exception err, string msg = null, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0)
            => WriteError(err, msg, caller, ln, new StackTrace(1).GetFrame(0)?.GetMethod()?.DeclaringType?.FullName);

        private static Exception WriteError(Exception err, string pref, string caller, int ln, string callingFunction)
        {
            try
            {
                // Unlike Log(Exception), this path converts the caller path to a label only once.
                var msg = $"{err}{Environment.NewLine}{pref}{Environment.NewLine}{LogUtils.GetFileName(caller)}:Ln {ln}";
                Logger.Log(Logger.GetLogger(callingFunction), msg, Logger.Level.Error);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Console.WriteLine(err);
            }
            return err;
        }

        /// <summary>
        /// Like Log, at Verbose level (written as Info).
        /// </summary>
        public static T LogDebug<T>(this T self, string msg = "", [CallerFilePath] string Caller = "", [CallerLineNumber] int ln = 0)
        {
            try
            {
                if (self == null)
                {
                    return self;
                }
                var callingFunction = new StackTrace(1).GetFrame(0)?.GetMethod()?.DeclaringType?.FullName;
                var message = $"{LogUtils.GetFileName(Caller)}:Ln {ln,5} : {msg}{self}";
                // Verbose has no case of its own in Logger.Log and is written at Info.
                Logger.Log(Logger.GetLogger(callingFunction), message, Logger.Level.Verbose);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return self;
        }

        /// <summary>
        /// Log frame always
        /// </summary>
        public static T LogFrame<T>(this T self, string msg = "", [CallerFilePath] string Caller = "", [CallerLineNumber] int ln = 0)
        {
            Caller = LogUtils.GetFileName(Caller);
            try
            {
                if (self == null)
                {
                    return self;
                }

                // Throws KeyNotFoundException when no "log" entry is mapped. The empty catch below
                // then drops the message without any console output.
                var logModel = Logger.GetExactLogger("log");

                // A blank msg logs only self; otherwise msg sits on its own line above it.
                var message = string.IsNullOrWhiteSpace(msg)
                    ? $"{self}"
                    : $"{msg}{Environment.NewLine}{self}";

                Logger.Log(logModel, message, Logger.Level.Info);
            }
            catch
            {
            }

            return self;
        }
    }
}
