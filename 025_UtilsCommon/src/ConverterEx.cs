using System;
using System.Text;

namespace UtilsCommon
{
    public static class ConverterEx
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Whole seconds since 1970-01-01. The Kind is not looked at, so callers convert to UTC or
        /// local time first.
        /// </summary>
        public static int GetPosix(this DateTime time) => (int)(time - Epoch).TotalSeconds;

        /// <summary>
        /// Seconds since 1970-01-01 back to a UTC time.
        /// </summary>
        public static DateTime FromPosix(this int posix) => Epoch.AddSeconds(posix);

        public static string ToBase64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        public static string FromBase64(string text) => Encoding.UTF8.GetString(Convert.FromBase64String(text));

        /// <summary>
        /// Found by name through reflection, so it must stay the only method called To.
        /// </summary>
        public static T To<T>(object obj) => obj is T t ? t : obj == null ? default : (T)Convert.ChangeType(obj, typeof(T));

        public static T GetDefault<T>() => default;
    }

    public static class DateTimeEx
    {
        public static int GetPosix(DateTime time) => time.GetPosix();

        /// <summary>
        /// Midnight of the most recent day that is start, e.g. Monday for any day of that week.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek start) => dt.AddDays(-((7 + (dt.DayOfWeek - start)) % 7)).Date;
    }
}
