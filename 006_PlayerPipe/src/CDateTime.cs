using System;

namespace Player.Pipe
{
    /// <summary>
    /// Date values sent to the host in place of raw defaults.
    /// </summary>
    internal static class CDateTime
    {
        internal static class DateTime
        {
            /// <summary>
            /// Tick 0 in UTC, which stands for "no date". DateTime.MinValue has Kind Unspecified,
            /// which serializers can shift by a time zone.
            /// </summary>
            public static readonly System.DateTime Min = new System.DateTime(0, DateTimeKind.Utc);
        }
    }
}
