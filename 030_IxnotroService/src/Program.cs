/*
 * Builds the service, calls `ServiceUtil.KillServiceProcessWithPlayers`, then blocks in
 * `ServiceBase.Run` until the service ends, logging exceptions and disposing the service
 * afterwards.
 */
using System;
using System.ServiceProcess;
using ServiceTool;
using System.Runtime.CompilerServices;
using UtilsCommon;

namespace Ixnotro.Service
{
	static class Program
	{
		#region ~static methods

		static void Main()
		{
			// Hit that from start.
			(Environment.NewLine + "! Run MAIN !").Log();

			IxnotroService assist = null;
			try
			{
				assist = new IxnotroService();

                ServiceUtil.KillServiceProcessWithPlayers();

				ServiceBase.Run(assist);
			}
			catch(Exception ex)
			{
				ex.Log();
			}
			finally
			{
				assist?.Dispose();
			}

			"Exit programm Main".Log();
		}

		#endregion
	}
}
