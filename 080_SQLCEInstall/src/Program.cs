/*
 * Checks the registry for a SQL Server Compact 4.0 key and, if it is absent, downloads the x64
 * runtime installer from a base URI read from brand resources. The download pipeline prints
 * progress and records the file's path. Its final step shows a notice, launches the installer and
 * releases a wait handle that Main blocks on.
 */
using System;
using System.Diagnostics;
using System.Windows;
using BrandContract;
using Ixnotro.Common.Utils;
using Microsoft.Win32;
using Updater;
using UtilsCommon;
using System.Threading;
using System.Reactive.Concurrency;

namespace SQLCEInstall
{
    class Program
    {
        static void Main(string[] args)
        {
            var localMachine = Registry.LocalMachine;
            
            // OpenSubKey returns null when the key is missing; a non-null key means 4.0 is already
            // registered, so Main exits without downloading.
            var sqlServerCompactEditions = localMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v4.0");

            if (sqlServerCompactEditions != null)
            {
                return;
            }
            //创建事件用于控制完成后的等待
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

            IServiceResources resources = ServiceResourceLoader.InitServiceResources();
            var prdname = (string)CommonEx.Get(resources.ResourceDictionary, "BrandName", (object)"");
            var cloudBaseUri = (string)CommonEx.Get(resources.ResourceDictionary, "CloudBaseUri", (object)"");

            // The base URI is joined by plain concatenation, so it must end with a separator.
            var downloadUri = cloudBaseUri + "SSCERuntime_x64-ENU.msi";
            var fileName = "";

            var downloaddispose =
                UpdaterJob.StartUpdate(downloadUri)
                          .ObserveOnSafe(new NewThreadScheduler())
                          .DoOnce(
                              it =>
                              {
                                  // Stored in the local so the final callback can launch the
                                  // downloaded file.
                                  fileName = it.Path;
                              }
                              , e =>
                              {
                                  Console.WriteLine(e);
                              })
                          .FinallySafe(
                              () =>
                              {
                                  MessageBox.Show("Microsoft SQL CE server is being installed. Please reboot the machine after installation.", "Warning!", 
                                                  MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                  Process.Start(fileName);
                                  waitHandle.Set();
                              }
                              , e =>
                              {
                                  Console.WriteLine(e);
                                  // Setting the handle on this error path as well keeps WaitOne
                                  // from blocking forever.
                                  waitHandle.Set();
                              }).Subscribe(it =>
                                                         {
                                                             Console.WriteLine("Downloading..   {0} %", it.Percent);
                                                         }, e =>
                                                            {
                                                                Console.WriteLine(e);
                                                            });

            waitHandle.WaitOne();
            // The subscription is disposed only after one of the final callbacks has set the
            // handle.
            downloaddispose.Dispose();
        }
    }
}
