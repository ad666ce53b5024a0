/*
 * Connects the license and storage streams to an outbound message queue, and turns server
 * responses into user notifications. The constructor builds the queue over a cache directory and
 * starts its workers. Run first emits an empty paid result. Then, on each license change, it
 * switches to RunInternal when the license is logged in and valid, and to another empty result
 * otherwise. The private helpers wrap payloads with the HTTP base address and headers, enqueue
 * them and return the message so its responses can be observed. ObserveResults dispatches each
 * response by runtime type to a ProcessMessage overload, which raises or clears the wrong-time and
 * duplicate-channel notifications.
 */
using Ixnotro.Communication.Common.Results;
using ServiceResult = Ixnotro.Communication.Common.Results.ServiceResult.Result;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Interfaces;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Results;
using log4net;
using ValvoNia.Interfaces.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication
{
    public partial class CommunicationManager : ICommunicationManager, IDisposable
    {
        private readonly Core.Interfaces.INotificationService _notificationService;

        /// <summary>
        /// Exposed only as IObservable, so subscribers can read from the subject but cannot push
        /// values into it.
        /// </summary>
        public IObservable<Guid> ObserveRequestSnapshot => _subjRequestSnapshot;

        /// <summary>
        /// Number of worker threads handed to the queue's Run in the constructor.
        /// </summary>
        private const int ThreadsCount = 4;

        private readonly Subject<Guid> _subjRequestSnapshot = new Subject<Guid>();

        private readonly MessageQueue _queue;

        private enum NotifyTypes
        {
            DuplicateChannels,
            WrongTime
        }

        private const int EventsTimeBuffer = 5;

        /// <summary>
        /// Each notification kind gets a fixed id, so re-adding replaces the same notification and
        /// ResetNotifications can remove it by that id.
        /// </summary>
        private readonly Dictionary<NotifyTypes, string> _notifyIds;

        private readonly UtilsDisposables.CompositeTrack _disposables =
            new UtilsDisposables.CompositeTrack();

        public CommunicationManager(Core.Interfaces.INotificationService notificationService)
        {
            _notificationService = notificationService;

            // Both kinds must be present, because the ProcessMessage overloads and
            // ResetNotifications index this dictionary directly and a missing key would throw
            // KeyNotFoundException.
            _notifyIds =
                new Dictionary<NotifyTypes, string>
                {
                    {NotifyTypes.DuplicateChannels, "11CE1B3C-4093-44B3-B29E-7B92766770B3"},
                    {NotifyTypes.WrongTime, "A74DAC65-D30E-4E63-815E-9B9F8E224E6E"},
                };

            _queue =
                new MessageQueue(
                    IxnotroCommunicationEnvironmentConfig.LorvetiaCommunicationsCacheDir,
                    IxnotroCommunicationEnvironmentConfig.DefaultQueueSize);

            // The handle returned by Run is tracked so that Dispose stops the queue workers
            // together with the manager.
            _disposables.Add(_queue.Run(ThreadsCount));
        }

        public void InitLogger()
        {
            new ModuleLogger().Initialize(Ixnotro.Common.Configs.EnvironmentConfig.ServiceBaseLogsDir);
        }

        public IObservable<ServiceResult> Run(
            string version,
            string baseUri,
            IIxnotroCommunicationEmitter communicationsEmitter,
            IObservable<Storage.Interfaces.Types.StorageEventsPack> observeStorageEvens,
            IObservable<Ixnotro.Common.Models.StorageSnapshotModel> observeStorageSnapshot)
        {
            // This composite and its event-loop scheduler belong to this one Run call. FinallySafe
            // disposes them when the returned stream ends or is unsubscribed.
            var composite = new UtilsDisposables.CompositeTrack();
            var ctx = composite.AddNew(new UtilsCommon.EventLoopSchedulerExt());

            // Gives subscribers an immediate empty result on the scheduler, before any license
            // value has arrived.
            var obsSnap =
                Observable.Return(Unit.Default)
                    .ObserveOnSafe(ctx)
                    .Select(_ => ServiceResult.ReturnWithPaid(new Ixnotro.Common.Records.GuidValueRecord<int>[0]));

            // Switch drops the previous inner stream whenever a new license arrives, so only the
            // pipeline for the latest license keeps producing results.
            var obsMain =
                communicationsEmitter.ObserveLicense
                    .ObserveOnSafe(ctx)
                    .Select(l =>
                    {
                        // Both flags must hold. For example, a logged-in license with Valid false
                        // falls through to the empty result below.
                        if (l.Logged && l.Valid)
                        {
                            // The license's Email is what gets passed on as the license id.
                            string licenceId = l.Email;

                            return RunInternal(ctx, version, baseUri, licenceId, l, communicationsEmitter,
                                observeStorageEvens, observeStorageSnapshot);
                        }

                        return Observable.Return(ServiceResult.ReturnWithPaid(new Ixnotro.Common.Records.GuidValueRecord<int>[0]))
                            .ObserveOnSafe(ctx);
                    }, e => Loggers.Logger.Log(e))
                    .Switch();

            return Observable.Merge(obsSnap, obsMain)
                .FinallySafe(composite.Dispose, e => Loggers.LoggerEx.Log(e));
        }

        private Message InitLocation(LocationInit init, HttpModel httpModel)
        {
            var req = new MessageInitLocation(LocationInitEx.Convert(init), httpModel.BaseAddress, httpModel.BaseHeaders);

            // Location init goes through SendLocaleInit rather than the generic SendMessage used
            // by the other helpers.
            _queue.SendLocaleInit(req);

            return req;
        }

        private Message InitCamera(CameraInit init, HttpModel httpModel)
        {
            var req = new MessageInitCamera(CameraInitEx.Convert(init), httpModel.BaseAddress, httpModel.BaseHeaders);

            _queue.SendCameraInit(req);

            return req;
        }

        private Message SendAnalyticsEvents(RequestAnalyticsEvents[] requests, HttpModel httpModel)
        {
            var req = new MessageAnalyticsEvents(requests, httpModel.BaseAddress, httpModel.BaseHeaders);

            _queue.SendMessage(req);

            return req;
        }

        private Message SendHeatmap(MessageHeatMap model)
        {
            _queue.SendMessage(model);

            return model;
        }

        private Message SendHistogram(MessageHistograms model)
        {
            _queue.SendMessage(model);

            return model;
        }

        private Message SendLogs(MessageLogs model)
        {
            _queue.SendMessage(model);

            return model;
        }

        private Message SetSnapshot(string id, byte[] bytes, HttpModel httpModel)
        {
            var msg = new MessageSnapshot(id, bytes, httpModel.BaseAddress, httpModel.BaseHeaders);

            _queue.SendMessage(msg);

            return msg;
        }

        /// <summary>
        /// Same as SetSnapshot, but it also carries the cloud index, cloud time and capture time,
        /// and logs the index and time before enqueuing.
        /// </summary>
        private Message SetStoredSnapshot(string id, byte[] bytes, string cloudIndex, string cloudTime, DateTime time, HttpModel httpModel)
        {
            Loggers.LoggerEx.Log($"STORAGE SNAPSHOT  index={cloudIndex}   time={cloudTime}");

            var msg = new SetStoredSnapshot(id, bytes, time, cloudIndex, cloudTime, httpModel.BaseAddress, httpModel.BaseHeaders);

            _queue.SendMessage(msg);

            return msg;
        }

        private IObservable<Message> SentLocationInit(
            IObservable<LocationInit> obsLocationInit,
            ISubject<Guid> subjRequestInit, 
            string version, string licenseId,
            HttpModel httpModel)
        {
            // Each channel key is rewritten with LicenseState.UpdateId and the license id, and the
            // version is stamped in. After enqueuing, every key is passed through RestoreId and
            // parsed back to a Guid, which is pushed to subjRequestInit. A restored key that is
            // not a Guid makes new Guid throw, and that error goes to the logging callback.
            return
                obsLocationInit
                    .Select(old =>
                        new LocationInit(
                            version: version, 
                            name: old.Name,
                            cnannelIds: old.CnannelIds.ToDictionary(i => LicenseState.UpdateId(i.Key, licenseId), i => i.Value)))
                    .Select(it =>
                    {
                        var msg = InitLocation(it, httpModel);

                        it.CnannelIds.ForEach(
                            i =>
                            {
                                var chanId = new Guid(LicenseState.RestoreId(i.Key));

                                subjRequestInit.OnNext(chanId);

                                Console.WriteLine($"{chanId}");
                            }, 
                            e => Loggers.LoggerEx.Log(e));

                        return msg;
                    }, e => Loggers.Logger.Log(e));
        }

        /// <summary>
        /// Every response of the message is mapped to a ServiceResult. Errors in the response
        /// stream are logged.
        /// </summary>
        private IObservable<ServiceResult> ObserveResults(Message msg)
        {
            return
                msg.ObserveResponse
                    .Select(it => ProcessMessageDynamic(it.Response), e => Loggers.LoggerEx.Log(e));
        }

        /// <summary>
        /// The dynamic argument makes the runtime choose the ProcessMessage overload that matches
        /// the response's actual type. A type that matches no overload makes the runtime binder
        /// throw.
        /// </summary>
        ServiceResult ProcessMessageDynamic(dynamic response)
        {
            return ProcessMessage(response);
        }

        private ServiceResult ProcessMessage(ResponseInvalidNonce it)
        {
            // Raises the wrong-time notification under its fixed id, with the response's POSIX
            // result converted to a time value.
            _notificationService.AddNotification(
                new Core.Interfaces.InvalidTimeNotificationModel(
                    UtilsCommon.Id<Core.Interfaces.NotificationModel>.NewId(_notifyIds[NotifyTypes.WrongTime]),
                    it.result.FromPosix(),
                    "ERROR"));

            return ServiceResult.SkipReturn();
        }

        private ServiceResult ProcessMessage(ResponseMissingLocation a)
        {
            // A missing location is answered by asking the caller to send the location init again.
            return ServiceResult.ReturnWithRequestLocationInit(Unit.Default);
        }

        private ServiceResult ProcessMessage(ResponseLocationInit it)
        {
            // If result is null, ids is null. Keys whose restored form does not parse become
            // Guid.Empty and are filtered out. For example, two keys of which only one restores to
            // a valid Guid give one id.
            var ids = it.result?.Select(i =>
            {
                Guid.TryParse(LicenseState.RestoreId(i), out Guid result);
                return result;
            }).Where(i => i != Guid.Empty).ToArray();

            _notificationService.AddNotification(
                new Core.Interfaces.DuplicateNotificationModel(
                    UtilsCommon.Id<Core.Interfaces.NotificationModel>.NewId(_notifyIds[NotifyTypes.DuplicateChannels]),
                    ids,
                    "ERROR"));

            return ServiceResult.SkipReturn();
        }

        private ServiceResult ProcessMessage(Response a)
        {
            // Any other response counts as normal traffic and clears both error notifications.
            ResetNotifications();

            return ServiceResult.SkipReturn();
        }

        private void ResetNotifications()
        {
            // Removal uses a plain Id built from the same fixed string that NewId used when the
            // notification was added.
            _notificationService.RemoveNotification(new UtilsCommon.Id<Core.Interfaces.NotificationModel>(_notifyIds[NotifyTypes.WrongTime]));
            _notificationService.RemoveNotification(new UtilsCommon.Id<Core.Interfaces.NotificationModel>(_notifyIds[NotifyTypes.DuplicateChannels]));
        }

        #region Dispose

        public void Dispose()
        {
            // Stops the queue workers that were started in the constructor.
            _disposables.Dispose();
        }

        #endregion
    }
}
