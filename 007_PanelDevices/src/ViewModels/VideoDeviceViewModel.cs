using System;
using Ixnotro.Common.Types;
using UtilsWpf;

namespace PanelDevices.ViewModels
{
    /// <summary>
    /// One row of the device list: the device model with the add and remove commands of the
    /// panel, which the row's buttons execute with Model.
    /// </summary>
    internal class VideoDeviceViewModel
    {
        public VideoDeviceViewModel(string endpointReference, VideoDeviceModel model,
            IObservableCommand<VideoDeviceModel> addChannelCommand,
            IObservableCommand<VideoDeviceModel> removeCommand)
        {
            EndpointReverence = endpointReference;
            Model = model;
            AddChannelCommand = addChannelCommand;
            RemoveCommand = removeCommand;
        }

        public VideoDeviceModel Model { get; }
        public IObservableCommand<VideoDeviceModel> AddChannelCommand { get; }
        public IObservableCommand<VideoDeviceModel> RemoveCommand { get; }

        /// <summary>
        /// Discovery endpoint of an ONVIF row; empty for webcams and manual devices.
        /// </summary>
        public string EndpointReverence { get; }

        public Guid Id => Model.Id;
        public string Name => Model.Name;
        public CameraTypes CameraType => Model.CameraType;
        public DateTime CreationTime => Model.CreationTime;
        public string Uri => Model.PlaybackModel.GetUri();

        /// <summary>
        /// Every address of an ONVIF device, or the single stream address of the other kinds.
        /// </summary>
        public string[] Uris => (Model.PlaybackModel as OnvifPlaybackModel)?.Uris ?? new[] { Uri };

        public string GetPropertyString(string propName) => Model.GetPropertyString(propName);
    }
}
