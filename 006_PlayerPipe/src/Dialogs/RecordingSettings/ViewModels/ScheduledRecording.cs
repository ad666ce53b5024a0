/*
 * Represents recording on a weekly schedule, combining encoding, schedule and storage settings
 * with an activation link text fed from an outside stream. Availability comes from one bit of the
 * permission mask. Start merges the link, encoding and schedule streams into one unit stream, and
 * storage changes are not included.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;

using Loggers;

using UtilsDisposables;
using UtilsWpf;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class ScheduledRecording : BaseRecordingState
    {
        #region Data

        private readonly IObservable<string> _obsActivateLink;
        public static readonly DependencyProperty ActivateLinkProperty = PropDpEx.Register(nameof(ActivateLink));
        #endregion

        #region Public properties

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
        
        public ScheduledRecording(
            EncodingSettingsViewModel encodingModel,
            ScheduleSettingsViewModel scheduleModel,
            StorageSettingsViewModel storageModel,
            IObservable<string> obsActivateLink,
            IObservable<int> obsPermission)
            : base("ScheduledRecording")
        {
            _obsActivateLink = obsActivateLink;
            // True only when bit 0x2000000 is set, so a permission value of 0x2000000 gives true
            // and 0x1000000 gives false.
            IsAvailable = obsPermission.Select(i => (i & 0x2000000) > 0);
            EncodingModel = encodingModel;
            ScheduleModel = scheduleModel;
            StorageModel = storageModel;
        }

        public IObservable<Unit> Start()
        {
            // Writes each incoming link to ActivateLink and logs failures. As a DependencyObject,
            // the view model must receive these writes on the thread that owns it.
            var obsActivateLink = _obsActivateLink.
                DoSafe(
                    it => ActivateLink = it,
                    e => e.Log());

            return new[]
            {
                obsActivateLink.Select(_ => Unit.Default),
                EncodingModel.Start(),
                ScheduleModel.Start(),
            }.Merge();
        }

        #endregion
    }
}
