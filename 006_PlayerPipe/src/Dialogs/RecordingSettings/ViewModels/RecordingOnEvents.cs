/*
 * Represents recording triggered by events, combining encoding, schedule and storage settings with
 * two checklists: single event types and start/stop event pairs. The constructor builds both
 * checklists, with every row sharing UpdateCheckedCommand, and derives availability from one bit
 * of the permission mask. Start merges the child models' streams, the command stream, the
 * activation link stream and every option property into one unit stream, and the command and link
 * streams also update state as they pass. UpdateSingleEventTypes and UpdateLongEventTypes load
 * saved selections by clearing every row and re-enabling matches, then Notify raises change
 * notifications on both collections.
 */
using Ixnotro.Common.Models;
using Ixnotro.Core.Configs;

using Loggers;

using System;
using System.Reactive;
using System.Reactive.Linq;

using UtilsWpf;

using UtilsDisposables;
using UtilsCommon;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class RecordingOnEvents : BaseRecordingState
    {
        #region Data

        private readonly IObservable<string> _obsActivateLink;
        public static readonly DependencyProperty IsSingleEventsProperty = PropDpEx.Register(nameof(IsSingleEvents), true);
        public static readonly DependencyProperty IsLongEventsProperty = PropDpEx.Register(nameof(IsLongEvents));
        public static readonly DependencyProperty OriginVehicleProperty = PropDpEx.Register(nameof(OriginVehicle));
        public static readonly DependencyProperty OriginPedestrianProperty = PropDpEx.Register(nameof(OriginPedestrian));
        public static readonly DependencyProperty OriginUnknownProperty = PropDpEx.Register(nameof(OriginUnknown));
        public static readonly DependencyProperty NewRecordingOnSingleEventProperty = PropDpEx.Register(nameof(NewRecordingOnSingleEvent), true);
        public static readonly DependencyProperty UseTimedEventsProperty = PropDpEx.Register(nameof(UseTimedEvents));
        public static readonly DependencyProperty ActivateLinkProperty = PropDpEx.Register(nameof(ActivateLink));
        public static readonly DependencyProperty OriginFaceProperty = PropDpEx.Register(nameof(OriginFace));
        public static readonly DependencyProperty ShowOriginProperty = PropDpEx.Register(nameof(ShowOrigin));

        /// <summary>
        /// Maps each start event type to the event that ends it. The constructor makes one
        /// LongEventPairViewModel per entry, and UpdateLongEventTypes can only enable pairs listed
        /// here.
        /// </summary>
        public static IReadOnlyDictionary<EventTypeModels, EventTypeModels> PossibleLongEventPairs { get; } =
            new Dictionary<EventTypeModels, EventTypeModels>
            {
                [EventTypeModels.HumanDetected] = EventTypeModels.HumanGone,
                [EventTypeModels.CarDetected] = EventTypeModels.CarGone,
                [EventTypeModels.MotionStarted] = EventTypeModels.MotionStopped,
            };
        #endregion

        #region Public properties

        public ObservableRangeCollection<EventTypeViewModel> SingleEventTypes { get; }

        public ObservableRangeCollection<LongEventPairViewModel> LongEventTypes { get; }

        public bool ShowOrigin
        {
            get => (bool)GetValue(ShowOriginProperty);
            set => SetValue(ShowOriginProperty, value);
        }

        public bool IsSingleEvents
        {
            get => (bool)GetValue(IsSingleEventsProperty);
            set => SetValue(IsSingleEventsProperty, value);
        }

        public bool IsLongEvents
        {
            get => (bool)GetValue(IsLongEventsProperty);
            set => SetValue(IsLongEventsProperty, value);
        }

        public bool OriginFace
        {
            get => (bool)GetValue(OriginFaceProperty);
            set => SetValue(OriginFaceProperty, value);
        }

        public bool OriginVehicle
        {
            get => (bool)GetValue(OriginVehicleProperty);
            set => SetValue(OriginVehicleProperty, value);
        }

        public bool OriginPedestrian
        {
            get => (bool)GetValue(OriginPedestrianProperty);
            set => SetValue(OriginPedestrianProperty, value);
        }

        public bool OriginUnknown
        {
            get => (bool)GetValue(OriginUnknownProperty);
            set => SetValue(OriginUnknownProperty, value);
        }

        public bool NewRecordingOnSingleEvent
        {
            get => (bool)GetValue(NewRecordingOnSingleEventProperty);
            set => SetValue(NewRecordingOnSingleEventProperty, value);
        }

        public bool UseTimedEvents
        {
            get => (bool)GetValue(UseTimedEventsProperty);
            set => SetValue(UseTimedEventsProperty, value);
        }

        public string ActivateLink
        {
            get => (string)GetValue(ActivateLinkProperty);
            set => SetValue(ActivateLinkProperty, value);
        }

        public int Bitrate => EncodingModel.Bitrate;

        public int Fps => EncodingModel.Fps;

        public EncodingSettingsViewModel EncodingModel { get; }

        public ScheduleSettingsViewModel ScheduleModel { get; }

        public StorageSettingsViewModel StorageModel { get; }

        /// <summary>
        /// One command instance is passed to every row in both checklists, so a check change in any
        /// row reaches the same stream that Start turns into calls to Notify.
        /// </summary>
        public IObservableCommand<object> UpdateCheckedCommand { get; }
        #endregion

        #region Construction

        public RecordingOnEvents(
            EncodingSettingsViewModel encodingModel,
            ScheduleSettingsViewModel scheduleModel,
            StorageSettingsViewModel storageModel,
            IObservable<string> obsActivateLink,
            IObservable<int> obsPermission,
            bool shoOrigin)
            : base("RecordingOnEvents")
        {
            ShowOrigin = shoOrigin;
            _obsActivateLink = obsActivateLink;
            // Available only when bit 0x1000000 is set in the permission value, so 0x1000001 gives
            // true and 0x2000000 gives false.
            IsAvailable = obsPermission.Select(i => (i & 0x1000000) > 0);
            EncodingModel = encodingModel;
            ScheduleModel = scheduleModel;
            StorageModel = storageModel;
            SingleEventTypes = new ObservableRangeCollection<EventTypeViewModel>();
            LongEventTypes = new ObservableRangeCollection<LongEventPairViewModel>();
            UpdateCheckedCommand = new SubjectCommand<object>();

            // Every enum member except the five listed becomes an unchecked row. MotionStopped is
            // left out here but still appears as the stop half of a long pair.
            SingleEventTypes.AddCollection(
                Enum.GetValues(typeof(EventTypeModels)).
                    OfType<EventTypeModels>().
                    Where(i =>
                        i != EventTypeModels.FaceDetected &&
                        i != EventTypeModels.FaceRecognized &&
                        i != EventTypeModels.ObjectAbandoned &&
                        i != EventTypeModels.ObjectRemoved &&
                        i != EventTypeModels.MotionStopped).
                    Select(i => new EventTypeViewModel(i, false, UpdateCheckedCommand)).
                    ToArray());

            // One unchecked row per dictionary entry, three in all.
            LongEventTypes.AddCollection(
                PossibleLongEventPairs.Select(i =>
                    new LongEventPairViewModel(i.Key, i.Value, false, UpdateCheckedCommand)).
                    ToArray());

            // FirstOrDefault cannot be null here because the dictionary always has three entries.
            // Which pair gets enabled depends on the dictionary's enumeration order.
            LongEventTypes.FirstOrDefault().Enabled = true;
        }

        /// <summary>
        /// Returns the merged change stream. A subscriber learns that some setting changed but not
        /// which one, and must read the properties back. The merged stream completes only after all
        /// of its inner streams complete.
        /// </summary>
        public IObservable<Unit> Start()
        {
            var obsEncModelStarted = EncodingModel.Start();

            var obsSchModelStarted = ScheduleModel.Start();

            // Each link value is written to ActivateLink as it passes. Because this is a
            // DependencyObject, the values must arrive on the thread that owns it.
            var obsActivateLink = _obsActivateLink.
                DoSafe(
                it => ActivateLink = it,
                    e => e.Log());

            // Every command execution re-raises collection notifications through Notify.
            var obsUpdateChecked = UpdateCheckedCommand.
                DoSafe(
                o => Notify(),
                    e => e.Log());

            // Executes the command once while the streams are being built, before the caller has
            // subscribed to the merged result.
            UpdateCheckedCommand.Execute(null);

            return new[]
            {
                    obsEncModelStarted,
                    obsSchModelStarted,
                    obsUpdateChecked.Select(_ => Unit.Default),
                    obsActivateLink.Select(_ => Unit.Default),
                    FrameworkElementEx.FromDependencyProperty<bool>(this, UseTimedEventsProperty).Select(_ => Unit.Default),
                    FrameworkElementEx.FromDependencyProperty<bool>(this, IsSingleEventsProperty).Select(_ => Unit.Default),
                    FrameworkElementEx.FromDependencyProperty<bool>(this, IsLongEventsProperty).Select(_ => Unit.Default),
                    FrameworkElementEx.FromDependencyProperty<bool>(this, OriginPedestrianProperty).Select(_ => Unit.Default),
                    FrameworkElementEx.FromDependencyProperty<bool>(this, OriginUnknownProperty).Select(_ => Unit.Default),
                    FrameworkElementEx.FromDependencyProperty<bool>(this, OriginVehicleProperty).Select(_ => Unit.Default),
                    FrameworkElementEx.FromDependencyProperty<bool>(this, OriginFaceProperty).Select(_ => Unit.Default),
                    FrameworkElementEx.FromDependencyProperty<bool>(this, NewRecordingOnSingleEventProperty).Select(_ => Unit.Default),
            }.Merge();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Clears every single-event row, then enables the rows whose Type appears in evTypes. A
        /// null array leaves all rows cleared, and duplicates enable the same row twice. Types
        /// excluded in the constructor, such as FaceDetected, find no row and are ignored.
        /// </summary>
        public void UpdateSingleEventTypes(EventTypeModels[] evTypes)
        {
            SingleEventTypes.ForEach(i => i.Enabled = false, e => e.Log());

            evTypes?.Join(
                SingleEventTypes,
                i => i,
                i => i.Type,
                (r, l) => l)
                .ForEach(i => i.Enabled = true, e => e.Log());

            Notify();
        }

        /// <summary>
        /// Clears every pair row and re-enables matches using the same concatenated-name key as
        /// Comparer, so a saved pair of CarDetected and CarGone builds "CarDetectedCarGone" and
        /// enables that row. Pairs not in PossibleLongEventPairs match nothing, and a null array
        /// leaves all pairs off.
        /// </summary>
        public void UpdateLongEventTypes(LongEventPair[] longPairs)
        {
            LongEventTypes.ForEach(i => i.Enabled = false, e => e.Log());

            longPairs?.Join(
                LongEventTypes,
                i => i.Start.ToString() + i.Stop.ToString(),
                i => i.Comparer,
                (r, l) => l)
                .ForEach(i => i.Enabled = true, e => e.Log());

            Notify();
        }

        /// <summary>
        /// Asks both collections to raise their change notification after rows' Enabled values
        /// change in place. It is called after each bulk update and on each command execution.
        /// </summary>
        public void Notify()
        {
            SingleEventTypes.NotifyCollectionChanged();
            LongEventTypes.NotifyCollectionChanged();
        }
        #endregion
    }
}
