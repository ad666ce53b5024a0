/*
 * Downloads the update file to a temporary ".msi" path with WebClient and reports each progress
 * event as an UpdaterRet carrying the percent and that path. The stream completes when the
 * download succeeds, fails with its error, and completes with no items if the download cannot be
 * started. The WebClient subscriptions and the dedicated scheduler thread are disposed when the
 * subscriber's sequence ends.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Loggers;
using UtilsCommon;
using UtilsDisposables;


namespace Updater
{
    public static class UpdaterJob
    {
        public static IObservable<UpdaterRet> StartUpdate(string uri)
        {
            var disp = new CompositeTrack();
            var sync = new EventLoopScheduler();
            // A plain Subject is hot, so items pushed before anyone subscribes are lost.
            var subjUpd = new Subject<UpdaterRet>();
            
            sync.Invoke(() =>
                {
                    try
                    {
                        // GetTempFileName returns a full path to a new empty file, so Combine
                        // returns it unchanged; with ".msi" appended, "X.tmp" becomes the separate
                        // path "X.tmp.msi".
                        var tempPath = Path.Combine(Path.GetTempPath(), 
                            Path.GetTempFileName() + ".msi");
                        disp.Add(ProcessFileInternal(uri, tempPath, subjUpd));
                    }
                    catch (Exception exception)
                    {
                        exception.Log();
                        // Completing without items leaves the presenter's file name null.
                        subjUpd.OnCompleted();
                    }
                },
                exception => exception.Log(), disp);

            // The finally runs on completion, error or unsubscription and disposes both the
            // download resources and the scheduler thread, logging failures.
            return subjUpd.FinallySafe(()=>
            {
                disp.Dispose(exception => exception.Log());
                sync.Dispose(exception => exception.Log());
            }, exception => exception.Log()); 
        }


        static IDisposable ProcessFileInternal(string uri, string tempPath, ISubject<UpdaterRet> subjUpd)
        {
            return ProcessFile(uri, tempPath, subjUpd);
        }

        static IDisposable ProcessFile(string uri, string tempPath, ISubject<UpdaterRet> subjUpd)
        {
            var disp = new CompositeTrack();
            var client = new WebClient();
            // Disposing disp cancels any download still running.
            disp.Add(client.CancelAsync);
            Observable.FromEventPattern<DownloadProgressChangedEventHandler, DownloadProgressChangedEventArgs>(
                h => client.DownloadProgressChanged += h,
                h => client.DownloadProgressChanged -= h).Subscribe(it =>
            {
                // Every item carries the same temp path, with the percent reported by WebClient.
                subjUpd.OnNext(new UpdaterRet(it.EventArgs.ProgressPercentage, tempPath));
            }, exception => exception.Log(), disp);

            Observable.FromEventPattern<AsyncCompletedEventHandler, AsyncCompletedEventArgs>(
                h => client.DownloadFileCompleted += h,
                h => client.DownloadFileCompleted -= h).Subscribe(it =>
            {
                // Only a completion with no error completes the stream; a download error is passed
                // on as OnError.
                if (it.EventArgs.Error != null)
                    subjUpd.OnError(it.EventArgs.Error);
                else
                    subjUpd.OnCompleted();
            }, exception => exception.Log(), disp);
            
            // An empty or relative uri makes new Uri throw; that is caught in StartUpdate, which
            // then completes the stream with no items.
            client.DownloadFileAsync(new Uri(uri), tempPath);

            return disp;
        }
    }

    /// <summary>
    /// One progress report: the percent and the path of the file being downloaded.
    /// </summary>
    public class UpdaterRet
    {
        public int Percent { get; }
        public string Path { get; }
        public UpdaterRet(int percent, string path)
        {
            Percent = percent;
            Path = path;
        }
    }
}
