/*
 * Checks and activates a light license by posting to a remote service, and stores the result in a
 * license file manager whose state stream it exposes. Validate sends an encrypted email, and
 * ActivateFromServer sends a JSON name and password. Both run their web call on a private
 * scheduler and cast the server's numeric code to StatusCodes. A Good or NotConfirmed reply writes
 * license data and signals a replay subject that gates ObserveValidated.
 */
using System;
using System.IO;
using System.Net;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Utils;
using Ixnotro.Light.ValvoNia.Models;
using ValvoNia.Interfaces;
using ValvoNia.Interfaces.Types;
using UtilsCommon;
using UtilsDisposables;
using Loggers;

namespace Ixnotro.Light.ValvoNia {
    public class LicenseManager : DisposableBase, ILicenseManager, ILicenseValidationManager, ILicenseActivatorManager {
        /// <summary>
        /// Replays its latest signal to late subscribers, so ObserveValidated still fires for them
        /// after a successful check; it stays silent until some call gets a Good or NotConfirmed
        /// code.
        /// </summary>
        private ISubject<Unit> _subjValidated = new ReplaySubject<Unit>(1);
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly BehaviorSubject<string> _observeLicensePath = new BehaviorSubject<string>(null);
        private readonly bool _demo;
        private readonly EventLoopSchedulerExt _ctx;

        private readonly LicenseFileManager _licFileManager;

        public IObservable<LicenseState> ObserveLicenseState { get; }
        public IObservable<LicenseState> ObserveValidated { get; }

        public LicenseManager(string activateUri, bool demo) {
            _demo = demo;
            ActivateUrl = activateUri;
            // No separator is added, so the activation address must not end in a slash or the path
            // gets a doubled one.
            ValidateUrl = activateUri + "/getname";
            _ctx = new EventLoopSchedulerExt();

            // Registered in _disposables so it is disposed together with this manager.
            _licFileManager = _disposables.AddNew(new LicenseFileManager());
            ObserveLicenseState = _licFileManager.ObserveLicenseState;
            // CombineLatest needs both sources to have emitted, so nothing arrives before the
            // first successful check; after that, every license state change re-emits.
            ObserveValidated = ObserveLicenseState.CombineLatest(_subjValidated, (s, _) => s);
        }

        private string ActivateUrl { get; }
        private string ValidateUrl { get; }

        public void InitLogger() {
            var moduleLogger = new ModuleLogger();
            var logPath = EnvironmentConfig.ServiceBaseLogsDir;
            moduleLogger.Initialize(logPath);
        }

        public ILicenseValidationManager Run() {
            return this;
        }

        /// <summary>
        /// Each subscription performs one POST and yields one code; network, parsing or file errors
        /// are logged and become ServerError instead of OnError.
        /// </summary>
        public IObservable<StatusCodes> Validate(string email) {
            LoggerEx.Log($"Validate {email}", methodName: "Validate");
            return Observable.Return(0)
                .ObserveOnSafe(_ctx)
                .Select(_ => {
                    var code = StatusCodes.ServerError;
                    try {
                        using (var wc = new WebClient()) {
                            var encoded = AesCryptEx.EncryptAes(email, null);
                            var response = wc.UploadData(ValidateUrl, Encoding.ASCII.GetBytes(encoded));
                            var result = Encoding.UTF8.GetString(response).DeSerializeJson<LiResponse>();
                            // The cast is unchecked, so an unknown number passes through and,
                            // being neither Good nor NotConfirmed, stores nothing.
                            code = (StatusCodes) result.code;
                            // In demo mode an unknown account (NotFound) is treated as Good and so
                            // gets an Active license entry.
                            if (_demo) {
                                if (code == StatusCodes.NotFound) {
                                    code = StatusCodes.Good;
                                }
                                LoggerEx.Log("DEMO ACCOUNT", methodName: "Validate");
                            }
                            // Only these two codes persist license data and raise the validated
                            // signal; any other code leaves the stored license unchanged.
                            if (code == StatusCodes.Good || code == StatusCodes.NotConfirmed) {
                                if (code == StatusCodes.Good) {
                                    // A Good reply without a user object throws here and is
                                    // reported as ServerError.
                                    _licFileManager.SetLicenseData(result.user.GetStringId(), result.user.name, email, LicenseLightStates.Active);
                                }
                                if (code == StatusCodes.NotConfirmed) {
                                    _licFileManager.SetLicenseData(result.user.GetStringId(), result.user.name, email, LicenseLightStates.NeedConfirmation);
                                }
                                _subjValidated.OnNext(Unit.Default);
                            }
                        }
                    }
                    catch (Exception e) {
                        LoggerEx.Log(e, methodName: "Validate");
                        return StatusCodes.ServerError;
                    }
                    return code;
                }, e => {
                    LoggerEx.Log(e, methodName: "Validate");
                });
        }

        /// <summary>
        /// Clears id, name and email and marks the license Rejected, which makes Logged false; the
        /// validated signal is not reset.
        /// </summary>
        public void RemoveLicense() {
            _licFileManager.SetLicenseData(null, null, null, LicenseLightStates.Rejected);
        }

        /// <summary>
        /// Same flow as Validate, but the credentials go as a POST form and model.Name is stored as
        /// the email.
        /// </summary>
        public IObservable<StatusCodes> ActivateFromServer(ActivateModel model) {
            LoggerEx.Log($"Activate {model.Name}", methodName: "ActivateFromServer");
            return Observable.Return(0)
                .ObserveOnSafe(_ctx)
                .Select(_ => {
                    var code = StatusCodes.ServerError;
                    var request = new LiRequest {username = model.Name, password = model.Password};
                    try {
                        using (var wc = new WebClient()) {
                            var reqparm = new System.Collections.Specialized.NameValueCollection();
                            var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(LiRequest));
                            using (var ms = new MemoryStream()) {
                                ser.WriteObject(ms, request);

                                // Rewinding is required because WriteObject leaves the position at
                                // the end, where ReadToEnd would read nothing.
                                ms.Position = 0;
                                var sr = new StreamReader(ms);
                                reqparm["data"] = sr.ReadToEnd();
                            }
                            // UploadValues form-encodes the collection, so the JSON arrives as the
                            // single field "data".
                            var response = wc.UploadValues(ActivateUrl, "POST", reqparm);
                            var result = Encoding.UTF8.GetString(response).DeSerializeJson<LiResponse>();
                            code = (StatusCodes) result.code;
                            if (_demo) {
                                if (code == StatusCodes.NotFound) {
                                    code = StatusCodes.Good;
                                }
                                LoggerEx.Log("DEMO ACCOUNT", methodName: "ActivateFromServer");
                            }
                            if (code == StatusCodes.Good || code == StatusCodes.NotConfirmed) {
                                if (code == StatusCodes.Good) {
                                    _licFileManager.SetLicenseData(result.user.GetStringId(), result.user.name, model.Name, LicenseLightStates.Active);
                                }
                                if (code == StatusCodes.NotConfirmed) {
                                    _licFileManager.SetLicenseData(result.user.GetStringId(), result.user.name, model.Name, LicenseLightStates.NeedConfirmation);
                                }
                                _subjValidated.OnNext(Unit.Default);
                            }
                        }
                    }
                    catch (Exception e) {
                        LoggerEx.Log(e, methodName: "ActivateFromServer");
                        return StatusCodes.ServerError;
                    }
                    return code;
                }, e => {
                    LoggerEx.Log(e, methodName: "ActivateFromServer");
                });
        }

        /// <summary>
        /// Finalizer calls return at once; the file manager is disposed before the scheduler its
        /// calls run on.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!disposing)
                return;
            _disposables.Dispose();
            _ctx.Dispose();
        }
    }
}
