/*
 * Sends values of type T one way over a local Windows named pipe. The pipe acts as the server when
 * open is false and as the client when open is true. Init starts a background loop that keeps a
 * single connection alive, rebuilds it after each disconnect, and records the live stream under a
 * lock. Send queues each value on a private event loop, writes it only while a connection exists,
 * and gives up on it after twenty seconds. Each message is a four-byte length followed by the
 * BinaryFormatter bytes.
 */
namespace UtilsIPC {
	using UtilsDisposables;
	using UtilsCommon;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.IO.Pipes;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Reactive.Concurrency;
	using System.Reactive.Subjects;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using System.Threading;
	using Loggers;

	public class SendNamedPipe<T> : DisposableBase, IPipe {
		readonly bool _open;
		readonly long _bufferBytes;
		readonly string _pipeName;
		readonly IScheduler _ctx;

		readonly ISubject<bool> _subjReady = new ReplaySubject<bool>(1);
		readonly CompositeTrack _disposables = new CompositeTrack();
		/// <summary>
		/// Guards the two stream references and _isConnected, which the loop thread sets and the
		/// send thread reads.
		/// </summary>
		readonly object _sync = new object();

		NamedPipeServerStream _serverStream;
		NamedPipeClientStream _clientStream;
		bool _isConnected;
		CancellationTokenSource _cts;

		public IObservable<bool> ObserveReady {
			get { return this._subjReady; }
		}

		public string Name {
			get;
		}

		/// <summary>
		/// Joins the two parts with an underscore, so "a" and "b" give the pipe "a_b".
		/// </summary>
		public SendNamedPipe(string chanId, string pipe, long buffer, bool open) : this($"{chanId}_{pipe}", buffer, open) { }

		public SendNamedPipe(string pipe, long buffer, bool open) : base(pipe) {
			this.Name = pipe;
			this._bufferBytes = buffer;
			this._open = open;
			this._ctx = new EventLoopScheduler();

			this._pipeName = MemoryPipeUtils.GetPipeName(pipe);
		}

		/// <summary>
		/// The loop runs on a new thread and is tied to _disposables. Dispose cancels the token it
		/// receives.
		/// </summary>
		public void Init() {
			this._cts = new CancellationTokenSource();
			var tok = this._cts.Token;
			if(!this._open) {
				NewThreadScheduler.Default.Schedule(() => {
					ServerLoop(tok);
				}, e => e.LogError(), this._disposables);
			}
			else {
				NewThreadScheduler.Default.Schedule(() => {
					ClientLoop(tok);
				}, e => e.LogError(), this._disposables);
			}
		}

		void ServerLoop(CancellationToken tok) {
			try {
				while(!tok.IsCancellationRequested) {
					try {
						var everyone = new PipeAccessRule(
							new SecurityIdentifier(WellKnownSidType.WorldSid, null),
							PipeAccessRights.ReadWrite,
							AccessControlType.Allow);
						var sec = new PipeSecurity();
						sec.AddAccessRule(everyone);

						// Allows at most one outbound instance. Zero buffer sizes leave buffering
						// to the system.
						using(var strm = new NamedPipeServerStream(this._pipeName, PipeDirection.Out, 1,
							PipeTransmissionMode.Byte,
							PipeOptions.Asynchronous, 0, 0, sec)) {

							lock(this._sync) {
								this._serverStream = strm;
								this._clientStream = null;
								this._isConnected = false;
							}

							// Wait for a client to connect
							strm.WaitForConnection();

							// WaitForConnection has no timeout, so the token is checked only after
							// a client connects.
							if(tok.IsCancellationRequested) {
								return;
							}

							lock(this._sync) {
								this._isConnected = true;
							}

							this._subjReady.OnNext(true);

							// IsConnected is polled every 200 ms. Once it drops, the using block
							// disposes this instance and the outer loop builds a fresh one for the
							// next client.
							while(!tok.IsCancellationRequested && strm.IsConnected) {
								Thread.Sleep(200);
							}

							lock(this._sync) {
								this._isConnected = false;
							}
						}
					}
					catch(Exception e) {
						e.LogDebug1($"SendMemoryPipe ServerLoop pipe:{this._pipeName}");
						// The one-second pause stops repeated failures from spinning the loop.
						Thread.Sleep(1000);
					}
				}
			}
			catch(Exception e) {
				e.LogDebug1($"SendMemoryPipe ServerLoop outer pipe:{this._pipeName}");
			}
		}

		void ClientLoop(CancellationToken tok) {
			try {
				while(!tok.IsCancellationRequested) {
					try {
						// Create a fresh client each loop iteration
						using(var strm = new NamedPipeClientStream(".", this._pipeName, PipeDirection.Out, PipeOptions.Asynchronous)) {
							while(!tok.IsCancellationRequested) {
								try {
									// One-second connect attempts let the token be rechecked while
									// no server is listening.
									strm.Connect(1000);
									break;
								}
								catch(TimeoutException) {
									// keep waiting; server may not have started yet
								}
							}

							if(tok.IsCancellationRequested) {
								return;
							}

							lock(this._sync) {
								this._clientStream = strm;
								this._serverStream = null;
								this._isConnected = true;
							}

							this._subjReady.OnNext(true);

							// Poll until disconnected or cancelled
							while(!tok.IsCancellationRequested && strm.IsConnected) {
								Thread.Sleep(200);
							}

							lock(this._sync) {
								this._isConnected = false;
							}
							// Loop back: dispose old client, create a fresh one
						}
					}
					catch(Exception e) {
						e.LogDebug1($"SendMemoryPipe ClientLoop pipe:{this._pipeName}");
						Thread.Sleep(1000);
					}
				}
			}
			catch(Exception e) {
				e.LogDebug1($"SendMemoryPipe ClientLoop outer pipe:{this._pipeName}");
			}
		}

		/// <summary>
		/// comp holds both scheduled actions and stays in _disposables until the Trigger stops. The
		/// Trigger stops either through the 20-second timer or after a successful write; its first
		/// Stop removes comp. A value still waiting in the queue after 20 seconds is skipped.
		/// </summary>
		public void Send(T val) {
			var comp = this._disposables.AddNew(new CompositeTrack());
			var trig = new Trigger(() => {
				this._disposables.Remove(comp);
			});
			this._ctx.Schedule(TimeSpan.FromSeconds(20), trig.Stop, e => e.LogError(), comp);

			this._ctx.Schedule(() => {
				try {
					if(!trig.CanContinue()) {
						return;
					}

					Stream strm = null;
					lock(this._sync) {
						// With no connection the value is dropped, and comp stays until the timer
						// removes it.
						if(!this._isConnected) {
							return;
						}
						strm = this._serverStream ?? (Stream)this._clientStream;
					}

					if(strm == null || !strm.CanWrite) {
						return;
					}

					SendInternal(strm, val);
					trig.Stop();
				}
				catch(Exception e) {
					e.LogDebug1($"SendMemoryPipe.Send pipe:{this._pipeName}");
				}
			}, e => e.LogError(), comp);
		}

		/// <summary>
		/// BitConverter writes the length in the machine's byte order, so a 300-byte payload goes
		/// out as 4 length bytes followed by the 300 bytes. Errors are logged with the value's type
		/// and rethrown to Send.
		/// </summary>
		void SendInternal(Stream stream, T val) {
			try {
				var serializer = new BinaryFormatter();
				byte[] data;
				using(var ms = new MemoryStream()) {
					serializer.Serialize(ms, val);
					data = ms.ToArray();
				}

				var lenBytes = BitConverter.GetBytes(data.Length);
				stream.Write(lenBytes, 0, lenBytes.Length);
				stream.Write(data, 0, data.Length);
				stream.Flush();
			}
			catch(Exception e) {
				e.LogError(Environment.NewLine + $"type: {val?.GetType().FullName}" + Environment.NewLine);
				throw;
			}
		}

		/// <summary>
		/// Cancels the loop token first so the loops stop retrying, then disposes whichever stream
		/// is current.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(!disposing) {
				return;
			}

			try {
				this._cts?.Cancel();
			}
			catch(Exception e) {
				e.LogError();
			}

			try {
				lock(this._sync) {
					this._serverStream?.Dispose();
					this._clientStream?.Dispose();
				}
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

		/// <summary>
		/// A one-shot switch shared by the timeout and the send action. The lock makes Stop run
		/// onStop at most once, even when both call it at the same time.
		/// </summary>
		class Trigger {
			readonly Action _onStop;
			readonly object _sync = new object();

			bool _continue = true;

			public Trigger(Action onStop) {
				this._onStop = onStop;
			}

			public bool CanContinue() {
				lock(this._sync) {
					return this._continue;
				}
			}

			public void Stop() {
				lock(this._sync) {
					if(!this._continue) {
						return;
					}
					this._continue = false;
					this._onStop();
				}
			}
		}
	}
}
