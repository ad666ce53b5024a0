/*
 * Represents continuous recording: the state is reported available for every permission value
 * emitted, and Bitrate and Fps forward to the encoding model. Start wraps only the encoding
 * model's stream, so storage changes are not part of this state's change stream.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class PermanentRecording : BaseRecordingState
    {
        public int Bitrate => EncodingModel.Bitrate;

        public int Fps => EncodingModel.Fps;

        public EncodingSettingsViewModel EncodingModel { get; }

        public StorageSettingsViewModel StorageModel { get; }

        public PermanentRecording(
            EncodingSettingsViewModel encodingModel,
            StorageSettingsViewModel storageModel,
            IObservable<int> obsPermission)
            : base("PermanentRecording")
        {
            IsAvailable = obsPermission.Select(_ => true);
            EncodingModel = encodingModel;
            StorageModel = storageModel;
        }

        public IObservable<Unit> Start() =>
            new[] { EncodingModel.Start() }.Merge();
    }
}
