/*
 * Talks to ONVIF devices for callers. It lists a device's H.264 video profiles and fetches RTSP
 * unicast stream URIs, both driven by the credentials most recently passed to SetCredentials. Each
 * request subscribes to the credential stream at once, reruns its device calls whenever
 * credentials arrive, and pushes results or null into its own Subject. Failures pass through
 * ProceedError, which turns authorization errors into a credentials request and other errors into
 * error text; a successful fetch withdraws that request. When a consumer's subscription ends,
 * FinallySafe disposes the credential subscription and the slots holding the device calls.
 */
using DiscoveryManagerContract;
using odm.core;
using odm.onvif;
using onvif.services;
using System;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using utils;
using System.ComponentModel.Composition;

namespace DiscoveryManager
{
    [Export(typeof(IOnvifManager))]
    internal class OnvifManager : IOnvifManager
    {
        #region declaration

        /// <summary>
        /// Carries messages of failures other than authorization errors, including failures raised
        /// inside ProceedError itself.
        /// </summary>
        private readonly ISubject<string> _subjErrorString;
        /// <summary>
        /// Replays only the latest credentials, so a request started after SetCredentials runs at
        /// once, while one started earlier waits for the first call.
        /// </summary>
        private readonly ISubject<OnvifCredentials> _creds;
        /// <summary>
        /// True asks the consumer for credentials after an authorization failure; false withdraws
        /// that request after a successful fetch.
        /// </summary>
        private readonly ISubject<bool> _subjRequestCreds;
        private readonly IScheduler _syncCtx;

        public IObservable<string> ObserveErrors => _subjErrorString;

        public IObservable<bool> ObserveCredentialsRequest => _subjRequestCreds;

        /// <summary>
        /// The credential handlers below run on a new-thread scheduler rather than on the thread
        /// that calls SetCredentials.
        /// </summary>
        private IObservable<OnvifCredentials> ObserveCredentials => _creds.ObserveOn(_syncCtx);

        #endregion

        #region constructor

        public OnvifManager()
        {
            _syncCtx = new NewThreadScheduler();
            _creds = new ReplaySubject<OnvifCredentials>(1);
            _subjRequestCreds = new Subject<bool>();
            _subjErrorString = new Subject<string>();
        }

        #endregion

        #region public methods

        public void SetCredentials(OnvifCredentials creds)
        {
            // Every call, even one repeating the same credentials, starts the device calls of all
            // open requests again.
            _creds.OnNext(creds);
        }

        public IObservable<IOnvifProfileModel[]> ObserveProfiles(Uri[] uris, string name, string locat)
        {
            var res = new CompositeDisposable();
            var resSubj = new Subject<OnvifProfileModel[]>();
            // Assigning a SerialDisposable disposes its previous contents, so later credentials
            // release the session and profile subscriptions made for earlier ones.
            var sessionDisp = DisposablesEx.AddNew(res, new SerialDisposable());
            var profilesDisp = DisposablesEx.AddNew(res, new SerialDisposable());
            SafeEx.Subscribe(ObserveCredentials, creds =>
            {
                try
                {
                    "-> Create nvt session factory".LogConsole();
                    // A null credentials value falls back to an empty NetworkCredential rather
                    // than failing.
                    var credNet = creds?.Convert() ?? new NetworkCredential();
                    var factory = new NvtSessionFactory(credNet);
                    "<- Create nvt session factory".LogConsole();
                    "-> Create session".LogConsole();
                    sessionDisp.Disposable = Apm.Subscribe(factory.CreateSession(uris),
                      session =>
                      {
                          "<- Create session uris array".LogConsole();
                          "-> Get profiles from".LogConsole();

                          profilesDisp.Disposable = Apm.Subscribe(((IMediaAsync)session)
                            .GetProfiles(),
                            pfs =>
                            {
                                "<- Get profiles".LogConsole();
                                var profiles = FilterProfiles(pfs);
                                var models = CreateModels(profiles);
                                // Success withdraws any pending credentials prompt before the
                                // models reach the consumer.
                                _subjRequestCreds.OnNext(false);
                                resSubj.OnNext(models);
                            },
                            err =>
                            {
                                ProceedError(err);
                                // Null tells the consumer that this attempt failed; the error
                                // itself has already gone to ObserveErrors or to the credentials
                                // request.
                                resSubj.OnNext(null);
                            });
                      },
                      e =>
                      {
                          ProceedError(e);
                          resSubj.OnNext(null);
                      });
                }
                catch (Exception e)
                {
                    // Catches synchronous failures, such as the factory or CreateSession throwing
                    // before any callback runs.
                    ProceedError(e);
                    resSubj.OnNext(null);
                }
            },
            e => e.LogConsole(),
            res);

            // The credential subscription is already running before the caller subscribes;
            // FinallySafe disposes res, and with it both serial slots, when the consumer's
            // subscription ends.
            return resSubj
              .FinallySafe(res.Dispose, e => e.LogConsole());
        }

        /// <summary>
        /// Builds a fresh session on every call. The 15-second token bounds only the GetStreamUri
        /// request, not session creation, and any failure is reported through ProceedError and
        /// yields null.
        /// </summary>
        private async Task<MediaUri> GetMediaUri(OnvifCredentials creds, Uri[] uris, string profileToken)
        {
            try
            {
                var tok = new CancellationTokenSource(15000).Token;
                var credNet = creds?.Convert() ?? new NetworkCredential();
                var factory = new NvtSessionFactory(credNet);
                var session = await factory.CreateSession(uris);

                var setup = new StreamSetup();
                setup.stream = StreamType.RTPUnicast;
                setup.transport = new Transport { protocol = TransportProtocol.RTSP };
                return await Apm.StartAsTask(((IMediaAsync)session).GetStreamUri(setup, profileToken), tok);
            }
            catch (Exception err)
            {
                ProceedError(err);
                return null;
            }
        }

        public IObservable<IMediaUri> ObserveStreamUri(Uri[] uris
          , string profileToken = null
          , Action<Exception> onErr = null
          )
        {
            var disp = new CompositeDisposable();
            var resSubj = new Subject<OnvifMediaUri>();
            SafeEx.Subscribe(ObserveCredentials, creds =>
              {
                  // Each credentials value gets a new SerialDisposable, so a timer started for
                  // earlier credentials is not replaced when new ones arrive.
                  var uriSubs = DisposablesEx.AddNew(disp, new SerialDisposable());
                  // StartWith(0) makes the first attempt immediately, and Interval then ticks
                  // every 60 seconds, giving attempts at 0 s, 60 s, 120 s and so on while the
                  // timer lives.
                  uriSubs.Disposable = Observable
                   .Interval(TimeSpan.FromSeconds(60))
                   .StartWith(0)
                   .Subscribe(async _ =>
                   {
                       try
                       {
                           var uriResponse = await GetMediaUri(creds, uris, profileToken);

                           if (uriResponse != null)
                           {
                               // Only a fetched URI withdraws the prompt; a null may follow a
                               // credentials request ProceedError just raised.
                               _subjRequestCreds.OnNext(false);
                               resSubj.OnNext(new OnvifMediaUri(uriResponse));
                           }
                           else
                           {
                               resSubj.OnNext(null);
                           }
                           // Runs after every completed attempt, whether it produced a URI or
                           // null.
                           DisposablesEx.Dispose(uriSubs, e => e.LogConsole());
                       }
                       catch (Exception e)
                       {
                           e.LogConsole();
                       }
                   }
                   , e =>
                   {
                       onErr?.Invoke(e);
                       e.LogConsole();
                   });
              },
              e =>
              {
                  onErr?.Invoke(e);
                  ProceedError(e);
              },
              disp);

            return resSubj
              .FinallySafe(disp.Dispose, e => e.LogConsole());
        }

        #endregion

        #region private methods

        private void ProceedError(Exception err)
        {
            try
            {
                var ex = err.CorrectError();
                // The exact type comparison means only UnauthorizedAccessException itself, not a
                // subclass, raises the credentials request; such errors are neither logged nor
                // sent as error text.
                if (ex.GetType() == typeof(UnauthorizedAccessException))
                {
                    _subjRequestCreds.OnNext(true);
                    return;
                }

                _subjErrorString.OnNext(ex.Message);
                ex.LogConsole();
            }
            catch (Exception e)
            {
                // If classification or a subject throws, the secondary exception's message is
                // reported instead of the original one.
                e.LogConsole();
                _subjErrorString.OnNext(e.Message);
            }
        }

        private Profile[] FilterProfiles(Profile[] prof)
        {
            // Keeps profiles that have both a video source and a video encoder configuration with
            // H.264 encoding; these null checks are what let CreateModels dereference both
            // configurations.
            return SafeEx.Where(prof,
                p => p.videoSourceConfiguration != null
                     && p.videoEncoderConfiguration != null
                     && p.videoEncoderConfiguration.encoding == VideoEncoding.H264,
                e => e.LogConsole())
              .ToArray();
        }

        private OnvifProfileModel[] CreateModels(Profile[] prof)
        {
            // Takes the model's size from the encoder resolution and its source token from the
            // video source configuration.
            return SafeEx.Select(prof,
                it => new OnvifProfileModel(it.token
                                            , it.name
                                            , it.videoEncoderConfiguration.resolution.width
                                            , it.videoEncoderConfiguration.resolution.height
                                            , it.videoSourceConfiguration.sourceToken),
                e => e.LogConsole())
              .ToArray();
        }

        #endregion
    }
}
