/*
 * Keeps one encrypted settings file of type T in step with an observable. The constructor creates
 * the directory, starts a FileSystemWatcher filtered to that file name and schedules a first load
 * on the supplied scheduler. Created and Changed events reload the file on that scheduler, while
 * Deleted publishes the default straight from the watcher thread. Save only writes the file; the
 * new value reaches ObserveLicense through the watcher event and Load1. The one-item replay
 * subject gives late subscribers the last value.
 */
using System;
using System.IO;
using System.Reactive.Subjects;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Utils;
using UtilsCommon;
using UtilsDisposables;

using Loggers;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Light.ValvoNia
{
    class FileManager<T> : DisposableBase
    {
        private readonly Func<T> _getDefault;
        private readonly string _configPath;



        /// <summary>
        /// Holds only the latest value, so ObserveLicense subscribers always start from the current
        /// settings.
        /// </summary>
        private readonly ReplaySubject<T> _subjConfig = new ReplaySubject<T>(1);

        /// <summary>
        /// Owns the watcher and the event subscriptions; disposing it stops all reloads.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly System.Reactive.Concurrency.IScheduler _ctx;

        public IObservable<T> ObserveLicense { get; }


        public FileManager(string path, string name, Func<T> getDefault, System.Reactive.Concurrency.IScheduler ctx) : base()
        {
            Directory.CreateDirectory(path);
            ObserveLicense = _subjConfig;
            _configPath = Path.Combine(path, name);
            _getDefault = getDefault;
            _ctx = ctx;


            var watcher = _disposables.AddNew(new FileSystemWatcher(path));
            watcher.Filter = name;
            watcher.EnableRaisingEvents = true;


            Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Changed += h, h => watcher.Changed -= h)
                .Subscribe(_ => _ctx.Invoke(RunChanged, e => e.Log())
                , e => Logger.Log(e), _disposables);
            Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Created += h, h => watcher.Created -= h)
                .Subscribe(_ => _ctx.Invoke(RunCreated, e => e.Log())
                , e => Logger.Log(e), _disposables);

            Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Deleted += h, h => watcher.Deleted -= h)
                .Subscribe(_ => reset(_), e => Logger.Log(e), _disposables);


            // Posting the first load through the scheduler keeps it on the same thread as later
            // reloads instead of running it inside the constructor.
            Observable.Return(0).Subscribe(_ => _ctx.Invoke(RunStart, e => e.Log()), e => e.Log());
        }

        private void RunChanged()
        {
            _subjConfig.OnNext(Load1());
        }

        private void RunCreated()
        {

            _subjConfig.OnNext(Load1());
        }

        private void reset(EventPattern<FileSystemEventArgs> e)
        {
            _subjConfig.OnNext(_getDefault());
        }

        private void RunStart()
        {
            _subjConfig.OnNext(Load1());
        }

        public bool Save(T conf)
        {
            // A null value is refused with false before anything is serialised or written.
            if (conf == null)
            {
                return false;
            }

            try
            {
                var val = conf.Serialize().EncryptAes();
                File.WriteAllText(_configPath, val);
            }
            catch (Exception e)
            {
                e.Log();
            }
            return true;
        }



        /// <summary>
        /// Falls back to the default when the file is absent, throws while reading, DecryptAes or
        /// Deserialize fails, or the result is null, and then writes that default to disk. The
        /// write fires the watcher again, which reloads the file as now stored.
        /// </summary>
        public T Load1()
        {
            try
            {
                if (File.Exists(_configPath))
                {
                    var loadedConfig = File.ReadAllText(_configPath).DecryptAes().Deserialize<T>();
                    if (loadedConfig != null)
                    {
                        return loadedConfig;
                    }
                }
            }
            catch (Exception cat)
            {
                cat.Log("FILE: " + _configPath);
            }
            var default_conf = _getDefault();
            try
            {
                if (Save(default_conf))
                {
                    return default_conf;
                }
            }
            catch
            {
                ;
            }
            return default_conf;
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose(e => e.Log());
            }
        }
    }
}
