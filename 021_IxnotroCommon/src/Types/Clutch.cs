using Loggers;
using UtilsCommon;
using UtilsDisposables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Ixnotro.Common.Types
{
    public class Clutch
    {
        private bool _armed;

        public void Reset()
        {
            _armed = false;
        }

        public bool CheckArmed()
        {
            return _armed;
        }

        public bool Armed
        {
            get
            {
                var res = _armed;
                if (_armed)
                {
                    _armed = false;
                    return res;
                }
                return false;
            }
        }

        public T DoOnce<T>(Func<T> pos, Func<T> neg)
        {
            if (_armed)
            {
                return neg();
            }
            Arm();
            return pos();
        }

        public T Do<T>(Func<T> func)
        {
            Arm();
            return func();
        }

        public T Do<T>(T ret)
        {
            Arm();
            return ret;
        }

        public void Arm(Action act)
        {
            Arm();
            act();
        }

        public void Arm()
        {
            _armed = true;
        }
    }

    public class TimedClutch : DisposableBase
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();

        private bool _armed;

        private readonly SerialTrack _resetDisp;
        private int _timeout;
        private IScheduler _ctx;

        public TimedClutch(int timeout)
        {
            _resetDisp = _disposables.AddNew(new SerialTrack());
            _ctx = _disposables.AddNew(new EventLoopScheduler());
            _timeout = timeout;
        }

        public IObservable<bool> DoOnce()
        {
            return Observable.Return(0).ObserveOnSafe(_ctx).Select(_ => Arm(), e => e.Log());
        }

        public void Reset()
        {
            _ctx.Invoke(() =>
            {
                _resetDisp.Disposable = null;
                _armed = false;
            }, e => e.Log());
        }

        private bool Arm()
        {
            if (_armed) return false;
            _resetDisp.Disposable = null;
            _resetDisp.Disposable = _ctx.Schedule(TimeSpan.FromMilliseconds(_timeout), () => { _armed = false; });
            _armed = true;
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;

            _disposables.Dispose();
        }
    }

    public class TimedMultiClutch<T> : DisposableBase
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly Dictionary<T, int> _armed = new Dictionary<T, int>();

        public TimedMultiClutch(int seconds, IScheduler ctx)
        {
            Observable.Interval(TimeSpan.FromSeconds(1))
                .ObserveOnSafe(ctx)
                .Subscribe(_ =>
                {
                    foreach (var k in _armed.Keys.ToArray())
                    {
                        _armed[k]++;
                        if (_armed[k] > seconds)
                        {
                            _armed.Remove(k);
                        }
                    }
                }, 
                e => e.Log(),
                _disposables);
        }

        public bool Armed(T id)
        {
            if (_armed.ContainsKey(id))
            {
                return true;
            }
            return false;
        }

        public void Reset(T id)
        {
            if (_armed.ContainsKey(id))
            {
                _armed.Remove(id);
            }
        }

        public R DoIfArmed<R>(T id, R pos, R neg)
        {
            if (_armed.ContainsKey(id))
            {
                return neg;
            }
            Arm(id);
            return pos;
        }

        private void Arm(T id)
        {
            _armed.Add(id, 0);
        }

        protected override void Dispose(bool disposing)
        {
            _disposables.Clear();
            _armed.Clear();
        }
    }

    public class MultiClutch<T> : DisposableBase
    {
        private readonly HashSet<T> _armed = new HashSet<T>();

        public bool Armed(T id)
        {
            if (_armed.Contains(id))
            {
                _armed.Remove(id);
                return true;
            }
            return false;
        }

        public void Reset(T id)
        {
            if (_armed.Contains(id))
            {
                _armed.Remove(id);
            }
        }

        public R Do<R>(T id, Func<R> func)
        {
            Arm(id);
            return func();
        }

        public R DoIfArmed<R>(T id, R pos, R neg)
        {
            if (_armed.Contains(id))
            {
                return neg;
            }
            Arm(id);
            return pos;
        }

        public R Do<R>(T id, R ret)
        {
            Arm(id);
            return ret;
        }

        public void Arm(T id, Action act)
        {
            Arm(id);
            act();
        }

        public void Arm(T id)
        {
            _armed.Add(id);
        }

        protected override void Dispose(bool disposing)
        {
            _armed.Clear();
        }
    }
}
