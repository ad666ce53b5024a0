/*
 * Gives derived config managers a static Get that invokes the supplied factory, and a Release that
 * disposes and logs any failure.
 */
using System;
using Loggers;
using UtilsDisposables;

namespace Ixnotro.Common.Configs
{
	public abstract class ConfigManagerBase<T>: DisposableBase
	{
		static T _instance;
		static readonly object _sync = new object();
		static int _counter;

		protected static T Get( Func<T> create ) => create();


		protected static void Release( IDisposable disp ) =>
			DisposablesEx.Dispose(disp, e => LoggerEx.Log(e));


		protected ConfigManagerBase()
		{ }
	}
}
