/*
 * Represents the state with no recording: it is offered for every permission value, carries only
 * the storage settings, and its Start stream completes at once without emitting.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class NoRecordingState : BaseRecordingState
    {
        public StorageSettingsViewModel StorageModel { get; }

        public NoRecordingState(StorageSettingsViewModel storageModel, IObservable<int> obsPermissions)
            : base("NoRecording")
        {
            StorageModel = storageModel;
            IsAvailable = obsPermissions.Select(i => true);
        }

        public IObservable<Unit> Start() => Observable.Empty<Unit>();
    }
}
