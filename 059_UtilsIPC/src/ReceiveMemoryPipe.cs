/*
 * Receives values of type T that another process writes into a named shared-memory block, which is
 * guarded by a named mutex and announced by a named auto-reset event. The constructor only builds
 * names and subjects. Init then creates or opens the three kernel objects and starts a background
 * thread. That thread waits for each signal, takes the mutex, decodes a length-prefixed JSON
 * payload and pushes it to subscribers. The cancellation set up in Start, and fired on disposal,
 * stops the thread within about half a second.
 */
namespace UtilsIPC {
	using UtilsDisposables;
	using UtilsCommon;
	using System;
	using System.IO;
	using System.IO.MemoryMappedFiles;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Linq;
	using System.Reactive.Concurrency;
	using System.Reactive.Linq;
	using System.Reactive.Subjects;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using System.Threading;
	using Loggers;

	public class ReceiveMemoryPipe<T> : DisposableBase, IPipe {
		readonly ISubject<bool> _subjReady = new ReplaySubject<bool>(1);
		readonly CompositeTrack _disposables = new CompositeTrack();
		readonly ISubject<T> _subjReceived;
		Mutex _mutex;
		EventWaitHandle _event;
		MemoryMappedFile _memFile;
		readonly long _bufferBytes;
		readonly bool _open;
		readonly bool _reset;
		CancellationTokenSource _cts;
		CancellationToken _tok;
		Thread _thrd;
		IScheduler _ctx;
		readonly string _pipeName;
		readonly string _mutexName;
		readonly string _eventName;

		readonly DataContractJsonSerializer _serializer;

		public IObservable<bool> ObserveReady {
			get { return _subjReady; }
		}

		public string Name {
			get;
		}

		public IObservable<T> ObserveValue {
			get {
				// Null values are dropped, and subscription goes through SubscribeOnSafe with this
				// pipe's own EventLoopScheduler.
				return _subjReceived.Where(it => it != null).SubscribeOnSafe(_ctx);
			}
		}

		public ReceiveMemoryPipe(string name, long buffer, bool open, bool reset = true) : base(name) {
			var json = new DataContractJsonSerializerSettings {
				DateTimeFormat = new DateTimeFormat(MemoryPipeUtils.DateTimeFormat)
			};
			this._serializer = new DataContractJsonSerializer(typeof(T), json);

			this.Name = name;
			// With reset, each block is cleared after reading, so a plain Subject hands values
			// only to current subscribers. Without reset, a ReplaySubject of one replays the last
			// value to later subscribers.
			if(reset) {
				this._subjReceived = this._disposables.AddNew(new Subject<T>());
			}
			else {
				this._subjReceived = this._disposables.AddNew(new ReplaySubject<T>(1));
			}
			this._ctx = new EventLoopScheduler();
			// The Global prefix puts the objects in the machine-wide Windows namespace, so
			// processes in other sessions can find them by the same name.
			this._pipeName = $"Global\\{MemoryPipeUtils.GetPipeName(name)}";
			this._mutexName = $"Global\\{MemoryPipeUtils.GetMutexName(name)}";
			this._eventName = $"Global\\{MemoryPipeUtils.GetEventName(name)}";
			this._bufferBytes = buffer;
			this._open = open;
			this._reset = reset;
		}

		/// <summary>
		/// No value arrives before this is called. With open set, the three objects must already
		/// exist or the open calls throw. Otherwise each object is created with a rule that grants
		/// every user access. Any failure is rethrown wrapped with the pipe name.
		/// </summary>
		public void Init() {
			try {
				var everyone = new AccessRule<MemoryMappedFileRights>(
					new SecurityIdentifier(WellKnownSidType.WorldSid, null),
					MemoryMappedFileRights.ReadWrite,
					AccessControlType.Allow);
				var memSec = new MemoryMappedFileSecurity();
				memSec.AddAccessRule(everyone);

				var muteveryone = new MutexAccessRule(
					new SecurityIdentifier(WellKnownSidType.WorldSid, null),
					MutexRights.FullControl,
					AccessControlType.Allow);
				var muteSec = new MutexSecurity();
				muteSec.AddAccessRule(muteveryone);

				var eveveryone = new EventWaitHandleAccessRule(
					new SecurityIdentifier(WellKnownSidType.WorldSid, null),
					EventWaitHandleRights.FullControl,
					AccessControlType.Allow);
				var eveSec = new EventWaitHandleSecurity();
				eveSec.AddAccessRule(eveveryone);

				bool flag;
				this._mutex = this._open
					? Mutex.OpenExisting(this._mutexName, MutexRights.FullControl)
					: new Mutex(false, this._mutexName, out flag, muteSec);
				this._event = this._open
					? EventWaitHandle.OpenExisting(this._eventName, EventWaitHandleRights.FullControl)
					: new EventWaitHandle(false, EventResetMode.AutoReset, this._eventName, out flag, eveSec);
				this._memFile = this._open
					? MemoryMappedFile.OpenExisting(this._pipeName)
					: MemoryMappedFile.CreateOrOpen(this._pipeName, this._bufferBytes, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.None, memSec, HandleInheritability.None);
				Start(this._reset);
			}
			catch(Exception e) {
				var pipeName = this._pipeName ?? "null";
				throw new Exception($"pipe name: {pipeName}", e);
			}
		}

		void Start(bool reset) {
			this._cts = new CancellationTokenSource();
			this._tok = _cts.Token;

			this._thrd = new Thread(ThreadReceive);
			this._thrd.Start(reset);

			// Disposing the pipe runs this, which cancels the token the receive thread polls.
			this._disposables.Add(System.Reactive.Disposables.Disposable.Create(() => {
				this._cts.Cancel();
				this._cts.Dispose(e => e.LogError());
			}));
		}

		void ThreadReceive(object param) {

			try {
				var reset = (bool)param;

				// Without reset, the block may still hold a value written before this receiver
				// started. It is read once here, before any signal, and handed on if it is
				// non-null.
				if(!reset) {
					T obj = default(T);
					try {
						if(this._mutex.WaitOne(500)) {
							obj = ReceiveInternal(reset);
						}
					}
					catch(AbandonedMutexException) {
						// The previous process exited before releasing the mutex, so we can proceed anyway
						try {
							obj = ReceiveInternal(reset);
						}
						catch(Exception) {
							// ignore this exception
						}
					}
					catch(Exception) {
						// ignore this exception
					}
					finally {
						try {
							this._mutex.ReleaseMutex();
						}
						catch(Exception) {
							// ignore this exception
						}
					}

					if(obj != null) {
						this._subjReceived.OnNext(obj);
					}
				}

				this._subjReady.OnNext(true);

				while(!this._tok.IsCancellationRequested) {
					try {
						T value = default(T);

						// Waits in 500 ms slices, so cancellation is noticed even when no writer
						// signals. Because the event is auto-reset, one wait consumes one signal.
						while(!this._tok.IsCancellationRequested && !this._event.WaitOne(500)) { }

						if(this._tok.IsCancellationRequested) {
							break;
						}
						try {
							// If the mutex is not taken within 500 ms, this signal is passed over,
							// since the event has already reset.
							if(this._mutex.WaitOne(500)) {
								value = ReceiveInternal(reset);

								this._subjReceived.OnNext(value);
							}
						}
						catch(AbandonedMutexException) {
							// The previous process exited before releasing the mutex, so we can proceed anyway
							try {
								value = ReceiveInternal(reset);
								this._subjReceived.OnNext(value);
							}
							catch(Exception) {
								// ignore this exception
							}
						}
						catch(Exception) {
							// ignore this exception
						}
						finally {
							// Release runs on every path. If this thread does not own the mutex,
							// as after a timed-out wait, the release throws and the exception is
							// swallowed.
							try {
								this._mutex.ReleaseMutex();
							}
							catch(Exception) {
								// ignore this exception
							}
						}
					}
					catch(Exception) {
						// ignore this exception
					}
				}

			}
			catch(Exception) {
				// ignore this exception
			}
		}

		/// <summary>
		/// Copies the whole mapped buffer, optionally clears it, then decodes it. The first four
		/// bytes give the payload length through MemoryPipeUtils.ConvertToInt, and the JSON
		/// follows. For example, with a 1024-byte buffer and a length of 120, bytes 4 through 123
		/// are deserialized.
		/// </summary>
		T ReceiveInternal(bool reset) {
			var msg = $"pipe:{this._pipeName}";
			msg = $"{msg}{Environment.NewLine} buff size={this._bufferBytes}";
			var bytes = new byte[this._bufferBytes];
			try {
				using(var accessor = this._memFile.CreateViewAccessor(0, this._bufferBytes)) {
					accessor.ReadArray(0, bytes, 0, (int)this._bufferBytes);
					accessor.Flush();
				}
			}
			catch(Exception e) {
				e.LogError(msg);
				throw e;
			}

			if(reset) {
				try {
					// A single '\0' char clears the first two bytes of the block, which belong to
					// the length prefix.
					var emptyBlock = new char[1] { '\0' };
					using(var accessor = this._memFile.CreateViewAccessor(0, this._bufferBytes)) {
						accessor.WriteArray(0, emptyBlock, 0, emptyBlock.Length);
						accessor.Flush();
					}
				}
				catch(Exception e) {
					e.LogDebug1();
					// ignore exception
				}
			}

			var len = MemoryPipeUtils.ConvertToInt(bytes.Take(4).ToArray());
			var data = bytes.Skip(4).Take(len).ToArray();

			// A non-positive length makes Take return nothing, so this throws. The receive thread
			// swallows the exception and nothing is published.
			if(data.Length == 0 || data.Length == bytes.Length) {
				throw new Exception($"data length == 0");
			}

			try {
				using(var ms = new MemoryStream(data)) {
					return (T)this._serializer.ReadObject(ms);
				}
			}
			catch(Exception e) {
				e.LogDebug1(msg);
				throw e;
			}
		}

		/// <summary>
		/// Each handle is disposed in its own try, so one failure does not stop the rest.
		/// _disposables goes last; it cancels the receive token and disposes the received-value
		/// subject.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(!disposing) {
				return;
			}

			try {
				this._mutex?.Dispose(e => e.LogError());
			}
			catch(Exception e) {
				e.LogError();
			}

			try {
				this._event?.Dispose(e => e.LogError());
			}
			catch(Exception e) {
				e.LogError();
			}

			try {
				this._memFile?.Dispose(e => e.LogError());
			}
			catch(Exception e) {
				e.LogError();
			}

			try {
				this._disposables.Dispose(e => e.LogError());
			}
			catch(Exception e) {
				e.LogError();
			}
		}
	}
}
