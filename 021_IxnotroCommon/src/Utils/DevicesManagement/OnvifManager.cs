/*
 * Fetches H.264 media profiles and RTSP stream URIs from an ONVIF device using the current
 * credentials. Credentials are held in a BehaviorSubject and delivered on a new-thread scheduler,
 * so each new value from SetCredentials restarts session creation and the request off the caller's
 * thread. All failures go through ProceedError. An authorization failure raises a credentials
 * request (true), and any other failure publishes its message on the error stream. A successful
 * fetch publishes false to clear the request, and a failed fetch pushes null to the result stream.
 */
using System;
using System.Linq;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Ixnotro.Common.Types;
using UtilsCommon;
using UtilsDisposables;
using utils;
using odm.core;
using odm.onvif;
using onvif.services;

namespace Ixnotro.Common.Utils.DevicesManagement
{
    public class OnvifManager
    {
        private readonly ISubject<string> _subjErrorString = new Subject<string>();
        /// <summary>
        /// A BehaviorSubject, so each subscriber to ObserveCredentials immediately gets the latest
        /// credentials without waiting for SetCredentials.
        /// </summary>
        private readonly ISubject<Credentials> _creds;
        /// <summary>
        /// True asks the caller for new credentials; false tells it that the last fetch succeeded
        /// and no credentials are needed.
        /// </summary>
        private readonly ISubject<bool> _subjRequestCreds = new Subject<bool>();

        /// <summary>
        /// Credentials are observed on this scheduler, so session creation and requests run on new
        /// threads rather than on the caller's thread.
        /// </summary>
        private readonly IScheduler _syncCtx = new NewThreadScheduler();


        public IObservable<string> ObserveErrors => _subjErrorString;
        public IObservable<bool> ObserveCredentialsRequest => _subjRequestCreds;
        private IObservable<Credentials> ObserveCredentials => _creds.ObserveOnSafe(_syncCtx);

        public OnvifManager (Credentials creds)
        {
            _creds = new BehaviorSubject<Credentials> (creds);
        }
        public void SetCredentials (Credentials creds)
        {
            _creds.OnNext (creds);
        }

        /// <summary>
        /// Every credentials value opens a session to node.Uris and requests its profiles. Only
        /// H.264 profiles with both video configurations present are emitted as models. Any failure
        /// emits null after ProceedError has run.
        /// </summary>
        public IObservable<OnvifProfileModel[]> ObserveProfiles(OnvifNode node)
        {
            var disp = new CompositeTrack();
            var resSubj = new Subject<OnvifProfileModel[]>();

            var sessionDisp = disp.AddNew(new SerialTrack());
            var profilesDisp = disp.AddNew(new SerialTrack());

            ObserveCredentials.Subscribe(creds =>
            {
                try
                {
                    Loggers.LoggerEx.Log("-> Create nvt session factory", "", nameof(ObserveProfiles));
                    // Null credentials fall back to an empty NetworkCredential, so the session is
                    // still attempted.
                    var factory = new NvtSessionFactory(creds?.Convert() ?? new NetworkCredential());
                    Loggers.LoggerEx.Log("<- Create nvt session factory", "", nameof(ObserveProfiles));

                    Loggers.LoggerEx.Log("-> Create session", "", nameof(ObserveProfiles));
                    // Assigning into sessionDisp and profilesDisp replaces the previous session
                    // and profile request whenever credentials change.
                    sessionDisp.Disposable = factory.CreateSession(node.Uris).Subscribe(session =>
                    {
                        Loggers.LoggerEx.Log("<- Create session uris array", "", nameof(ObserveProfiles));
                        Loggers.LoggerEx.Log("-> Get profiles from", "", nameof(ObserveProfiles));
                        profilesDisp.Disposable = session.GetProfiles().Subscribe(
                            pfs =>
                            {
                                Loggers.LoggerEx.Log("<- Get profiles", "", nameof(ObserveProfiles));
                                var arr = FilterProfiles(pfs);
                                var models = CreateModels(arr);
                                // Clears a pending credentials request before the models are
                                // emitted, since these credentials worked.
                                this._subjRequestCreds.OnNext(false);
                                resSubj.OnNext(models);
                            },
                            err =>
                            {
                                ProceedError(err);
                                resSubj.OnNext(null);
                            });
                    }, e =>
                    {
                        ProceedError(e);
                        resSubj.OnNext(null);
                    });
                }
                catch (Exception e)
                {
                    ProceedError(e);
                    resSubj.OnNext(null);
                }
            }, e => { Loggers.LoggerEx.Log(e, null, nameof(ObserveProfiles)); }, disp);

            return
                resSubj.FinallySafe(
                    () => { disp.Dispose(); }, e => { Loggers.LoggerEx.Log(e, null, nameof(ObserveProfiles)); });
        }

        /// <summary>
        /// Opens a session and asks for an RTP-unicast stream over RTSP for profileToken. Returns
        /// null after ProceedError on any exception, including the timeout.
        /// </summary>
        private async Task<MediaUri> GetMediaUri(Credentials creds, Uri[] uris, string profileToken)
        {
            try
            {
                // The 15000 ms limit applies only to the GetStreamUri call below; CreateSession is
                // awaited without this token.
                var cancellationToken = new CancellationTokenSource(15000).Token;

                //Create node sessions
                var sessionFactory = new NvtSessionFactory(creds?.Convert() ?? new NetworkCredential());
                var session = await sessionFactory.CreateSession(uris);

                var setup = new StreamSetup
                {
                    stream = StreamType.RTPUnicast,
                    transport = new Transport { protocol = TransportProtocol.RTSP }
                };

                var uri = await session.GetStreamUri(setup, profileToken).StartAsTask(cancellationToken);

                return uri;
            }
            catch (Exception e)
            {
                ProceedError(e);
                return null;
            }
        }

        /// <summary>
        /// Routes a failure to the caller: an authorization error becomes a credentials request and
        /// is not logged, and any other error is published as a message and logged. If this
        /// handling throws, that exception is logged and its message published.
        /// </summary>
        private void ProceedError(Exception err)
        {
            try
            {
                var sysException = ExceptionEx.CorrectError(err);

                // Matches only the exact UnauthorizedAccessException type; a subclass falls
                // through to the error-message branch.
                if (sysException.GetType() == typeof(UnauthorizedAccessException))
                    _subjRequestCreds.OnNext(true);
                else
                {
                    _subjErrorString.OnNext(sysException.Message);
                    Loggers.LoggerEx.Log(sysException, null, nameof(ProceedError));
                }
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e, null, nameof(ProceedError));
                _subjErrorString.OnNext(e.Message);
            }
        }

        /// <summary>
        /// Keeps profiles that have both a video source and a video encoder configuration with
        /// H.264 encoding; a JPEG profile, for example, is dropped.
        /// </summary>
        private Profile[] FilterProfiles(Profile[] prof) =>
            prof
                .Where(p => p.videoSourceConfiguration != null
                                   && p.videoEncoderConfiguration != null
                                   && p.videoEncoderConfiguration.encoding == VideoEncoding.H264, e => { Loggers.LoggerEx.Log(e, null, nameof(FilterProfiles)); })
                .ToArray();

        /// <summary>
        /// Relies on FilterProfiles having removed profiles with null configurations; resolution
        /// width and height are read from the encoder configuration.
        /// </summary>
        private OnvifProfileModel[] CreateModels(Profile[] prof) =>
            prof
                .Select(it =>
                    new OnvifProfileModel(it.token,
                        it.name,
                        it.videoEncoderConfiguration.resolution.width,
                        it.videoEncoderConfiguration.resolution.height,
                        it.videoSourceConfiguration.sourceToken), e => { Loggers.LoggerEx.Log(e, null, nameof(CreateModels)); })
                .ToArray();

        /// <summary>
        /// For every credentials value, fetches the stream URI for profileToken and pushes it, or
        /// null on failure, to the result stream. The cleanup attached to the result disposes disp
        /// and every tracker added to it.
        /// </summary>
        public IObservable<MediaUri> ObserveStreamUri (Uri[] uris, string profileToken)
        {
            var disp = new UtilsDisposables.CompositeTrack();
            var resSubj = new Subject<MediaUri>();

            Action<Exception> onErr = null;

            ObserveCredentials
                .Subscribe(
                    creds =>
                    {
                        var uriSubs = disp.AddNew(new SerialTrack());
                        uriSubs.Disposable = 
                            Observable.Interval(TimeSpan.FromSeconds(60))
                                .StartWith(0)
                                .Subscribe(
                                    async (a) =>
                                    { 
                                        var uri = await GetMediaUri(creds, uris, profileToken);
                                        // Sent only when GetMediaUri returned a URI, so a
                                        // credentials request ProceedError just raised stays.
                                        if (uri != null)
                                            _subjRequestCreds.OnNext(false);
                                        resSubj.OnNext(uri);

                                        // The interval subscription's tracker is disposed once a
                                        // result has been pushed, and disposal errors are logged.
                                        uriSubs.Dispose(e =>
                                        {
                                            Loggers.LoggerEx.Log(e, null, nameof(ObserveStreamUri));
                                        });
                                    }, 
                                    e =>
                                    {
                                        onErr?.Invoke(e);
                                        Loggers.LoggerEx.Log(e, null, nameof(ObserveStreamUri));
                                    });
                    },
                    e =>
                    {
                        onErr?.Invoke(e);
                        // An error from the credentials stream is routed through ProceedError, so
                        // it can surface as a credentials request or an error message.
                        ProceedError(e);
                    }, disp);
            
            return
                resSubj.FinallySafe(() =>
                {
                    disp.Dispose();
                }, e => { Loggers.LoggerEx.Log(e, null, nameof(ObserveStreamUri)); });
        }
    }

}
