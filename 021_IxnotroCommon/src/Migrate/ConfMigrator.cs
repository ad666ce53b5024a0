using Loggers;
using UtilsCommon;
using UtilsDisposables;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Ixnotro.Common.Utils;

namespace Ixnotro.Common.Migrate
{
    public static class ConfMigrator
    {
        public static IObservable<MigrationProcessItem> Backup(string path1, string path2)
        {
            if (!Directory.Exists(path1)) return Observable.Return(new MigrationProcessItem { I = 0, From = 0 });

            var subjProcess = new ReplaySubject<MigrationProcessItem>();

            Task.Run(() =>
            {
                try
                {
                    var di = Directory.CreateDirectory(path1);

                    // make sure the destination path exists
                    Directory.CreateDirectory(path2);
                    var oldPath = Directory.GetCurrentDirectory();
                    Directory.SetCurrentDirectory(path2);

                    var fis = di.GetFiles("*", SearchOption.AllDirectories);
                    var cnt = fis.Length;
                    var i = 0;
                    foreach (var fi in fis)
                    {
                        try
                        {
                            var fn = Path.GetFullPath(fi.MakeRelativePath(path1 + "\\"));
                            var nfi = new FileInfo(fn);
                            nfi.Directory.Create();
                            File.Copy(fi.FullName, fn);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(fi.FullName + Environment.NewLine + e.Message);
                        }
                        subjProcess.OnNext(new MigrationProcessItem { I = i, From = cnt });
                        i++;
                    }

                    try
                    {
                        Directory.SetCurrentDirectory(oldPath);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                subjProcess.OnCompleted();
            });
            return subjProcess;
        }

        public static IObservable<MigrationProcessItem> Migrate(string path1, string path2)
        {
            if (!Directory.Exists(path1))  return Observable.Return(new MigrationProcessItem { I = 0, From = 0 });

            var subjProcess = new ReplaySubject<MigrationProcessItem>();
            var failed = false;

            Task.Run(() =>
            {
                try
                {
                    var di = Directory.CreateDirectory(path1);

                    // make sure the destination path exists
                    Directory.CreateDirectory(path2);
                    var oldPath = Directory.GetCurrentDirectory();
                    Directory.SetCurrentDirectory(path2);

                    var fis = di.GetFiles("*", SearchOption.AllDirectories);
                    var cnt = fis.Length;
                    var i = 0;
                    foreach (var fi in fis)
                    {
                        try
                        {
                            var fn = Path.GetFullPath(fi.MakeRelativePath(path1 + "\\"));
                            var nfi = new FileInfo(fn);
                            nfi.Directory.Create();
                            File.Move(fi.FullName, fn);
                        }
                        catch (Exception e)
                        {
                            failed = true;
                            Console.WriteLine(fi.FullName + Environment.NewLine + e.Message);
                        }
                        subjProcess.OnNext(new MigrationProcessItem { I = i, From = cnt });
                        i++;
                    }

                    try
                    {
                        Directory.SetCurrentDirectory(oldPath);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    try
                    {
                        if (!failed) IOExtensions.DeleteAll(new DirectoryInfo(path1), e => e.Log());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                subjProcess.OnCompleted();
            });
            return subjProcess;
        }

        public static IObservable<MigrationProcessItem> MigrateStorageConfigs(string from, string to)
        {
            try
            {
                Console.WriteLine("MigrateStorageConfigs");
                var fileName = Path.Combine(to, "Configs\\StorageConfig\\Config.xml");
                var newLines = File.ReadAllLines(fileName).Select(FixLine).ToArray();
                File.WriteAllLines(fileName, newLines);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return Observable.Return(new MigrationProcessItem { From = 1, I = 1 });
        }

        private static string FixLine(string input)
        {
            var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var user = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return input.Replace(user, common);
        }


        public static IObservable<MigrationProcessItem> UpdateCloud(string baseUri, string hardwareId, string legacyHardwareId)
        {
            try
            {
                Console.WriteLine("UpdateCloud");
                var msg = new MigrateMessage(baseUri, hardwareId, legacyHardwareId);

                Console.WriteLine("Begin sending migration info to the cloud" + Environment.NewLine);
                return msg.Send().Select(m => new MigrationProcessItem { From = 1, I = 1, Message = m }, e => e.Log());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return Observable.Return(new MigrationProcessItem { From = 1, I = 1 });
        }
    }
}
