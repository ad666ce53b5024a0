using System;
using System.Threading;

namespace Ixnotro.Communication.Core.Messages
{
	public class HeaderBuilder
	{
		/// <summary>
		/// Name of the header that carries the event pack id.
		/// </summary>
		public const string ConstXEventPack = "X-EventPack";

		/// <summary>
		/// The sign bit is masked off so the counter starts non-negative.
		/// </summary>
		private static long _cacheCounter = RandomInt64() & long.MaxValue;
		private readonly long _preffix;

		private static long RandomInt64()
		{
			var buffer = new byte[8];
			using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				rng.GetBytes(buffer);
			return BitConverter.ToInt64(buffer, 0);
		}

		public HeaderBuilder(long preffix)
			=> _preffix = preffix;

		/// <summary>
		/// Live messages: ids are plain milliseconds since 2020-01-01 UTC.
		/// </summary>
		public HeaderBuilder() : this(0) { }

		/// <summary>
		/// With prefix long.MinValue ids come from a shared counter; otherwise they are
		/// milliseconds since 2020-01-01 UTC plus the prefix.
		/// </summary>
		public string GetXEventPack()
		{
			if (_preffix == long.MinValue)
				return (long.MinValue + Interlocked.Increment(ref _cacheCounter)).ToString();
			else
				return ((long)DateTime.UtcNow
					.Subtract(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc))
					.TotalMilliseconds + _preffix).ToString();
		}
	}
}
