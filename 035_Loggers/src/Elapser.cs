/*
 * Times a using block: the stopwatch starts on construction and stops on Dispose.
 */
namespace Loggers
{
	using System;
	using System.Diagnostics;

	public class Elapser : IDisposable
	{
		private readonly Stopwatch _sw = Stopwatch.StartNew();

		public Elapser(string msg = "")
		{
		}

		public void Dispose()
		{
			_sw.Stop();
		}
	}
}
