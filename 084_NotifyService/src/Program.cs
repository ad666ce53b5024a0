using System;
using System.ServiceProcess;
using Loggers;

namespace Notify.Service
{
	static class Program
	{
		static void Main()
		{
			try
			{
				ServiceBase.Run(new NotifyService());
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				ex.Log();
			}
		}
	}
}
