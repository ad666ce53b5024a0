/*
 * Holds one video device's id, name, stream type and PlaybackModel, taking its camera type from
 * that PlaybackModel.
 */
using System;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.DevicesManagement;
using UtilsDisposables;

namespace PanelDevices.Models
{
    internal class VideoDeviceModel : IVideoDeviceModel
    {
        public Guid Id { get; }
        public string Name { get; }
        public StreamTypes StreamType { get; }
        public PlaybackModel PlaybackModel { get; }
        public VideoDeviceModel(Guid id, StreamTypes streamType, string name, PlaybackModel playbackModel)
        {
            Id = id;
            Name = name;
            PlaybackModel = playbackModel;
            StreamType = streamType;
        }

        public CameraTypes CameraType => PlaybackModel.CameraType;

        /// <summary>
        /// Uses reflection on VideoDeviceModel's public properties and calls ToString on the value;
        /// an unknown name or a null value returns null, so "Name" gives the name and "Foo" gives
        /// null.
        /// </summary>
        public string GetPropertyString(string propName)
            => typeof(VideoDeviceModel).GetProperty(propName)?.GetValue(this)?.ToString();
    }

}
