/*
 * View model for the extra width, height and channel inputs that stream uri patterns may ask for.
 * SelectPatterns decides which inputs are required and clears their text. Start turns later edits
 * of the three text properties into a stream of immutable InfoModel snapshots. The view binds to
 * the dependency properties, and a consumer subscribes to Start to read the combined values.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Utils.CameraWizard;
using UtilsWpf;

namespace PanelDevices.AddCameraWizard.ViewModels.AdditionInfo
{
    internal class AdditionInfoViewModel : DependencyObject
    {
        /// <summary>
        /// The required flags start false and are set only by SelectPatterns, from the chosen
        /// patterns.
        /// </summary>
        public static readonly DependencyProperty IsWidthRequiredProperty = PropDpEx.Register("IsWidthRequired", false);
        public static readonly DependencyProperty IsHeightRequiredProperty = PropDpEx.Register("IsHeightRequired", false);
        public static readonly DependencyProperty IsChannelRequiredProperty = PropDpEx.Register("IsChannelRequired", false);
        /// <summary>
        /// The text inputs start as empty strings, while an InfoModel field that was never edited
        /// stays null.
        /// </summary>
        public static readonly DependencyProperty ChannelProperty = PropDpEx.Register("Channel", "");
        public static readonly DependencyProperty WidthProperty = PropDpEx.Register("Width", "");
        public static readonly DependencyProperty HeightProperty = PropDpEx.Register("Height", "");

        public bool IsWidthRequired
        {
            get => (bool) GetValue(IsWidthRequiredProperty);
            set => SetValue(IsWidthRequiredProperty, value);
        }

        public bool IsHeightRequired
        {
            get => (bool) GetValue(IsHeightRequiredProperty);
            set => SetValue(IsHeightRequiredProperty, value);
        }

        public bool IsChannelRequired
        {
            get => (bool) GetValue(IsChannelRequiredProperty);
            set => SetValue(IsChannelRequiredProperty, value);
        }

        public string Channel
        {
            get => (string) GetValue(ChannelProperty);
            set => SetValue(ChannelProperty, value);
        }

        public string Width
        {
            get => (string) GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public string Height
        {
            get => (string) GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        /// <summary>
        /// Each emission is a new InfoModel holding the values seen so far, built on the previous
        /// emission, so one emission per edited field carrying all fields combined.
        /// </summary>
        public IObservable<InfoModel> Start()
        {
            // Seed for Scan, with all three fields null, so a field that is never edited stays
            // null in every snapshot instead of becoming empty.
            var model = new InfoModel();

            // Each text change becomes a function that copies the accumulated model with only this
            // field replaced, so Merge can join the three sources into a single stream of updates.
            var parsedWidth = this.FromDependencyProperty<string>(WidthProperty)
                .Select(i => (Func<InfoModel, InfoModel>) (m => m.SetWidth(i)));

            var parsedHeight = this.FromDependencyProperty<string>(HeightProperty)
                .Select(i => (Func<InfoModel, InfoModel>) (m => m.SetHeight(i)));

            var parsedChannel = this.FromDependencyProperty<string>(ChannelProperty)
                .Select(i => (Func<InfoModel, InfoModel>) (m => m.SetChannel(i)));

            // Scan applies each update to the previous snapshot. For example, Width "640" and then
            // Channel "2" give {Width 640, Channel null} and then {Width 640, Channel 2}, with
            // Height still null.
            return Observable.Merge(parsedWidth, parsedHeight, parsedChannel)
                .Scan(model, (acc, update) => update(acc));
        }

        internal void SelectPatterns(StreamUriPattern[] patterns)
        {
            // A flag is true when at least one pattern needs that input. A null array gives false
            // because the ?. makes the comparison null == true, and an empty array gives false
            // because Any finds nothing.
            IsWidthRequired = patterns?.Any(i => i.IsWidthRequired) == true;
            IsHeightRequired = patterns?.Any(i => i.IsHeightRequired) == true;
            IsChannelRequired = patterns?.Any(i => i.IsChannelRequired) == true;
            // Clearing the text after a pattern change keeps values typed for earlier patterns
            // from carrying over.
            Width = "";
            Height = "";
            Channel = "";
        }


        /// <summary>
        /// Immutable snapshot in which each Set method returns a new instance with one field
        /// changed, so snapshots already emitted by Scan never change afterwards.
        /// </summary>
        public class InfoModel
        {
            private InfoModel(string? channel, string? width, string? height)
            {
                Channel = channel;
                Width = width;
                Height = height;
            }

            public InfoModel()
            {
            }

            public string? Channel { get; }
            public string? Width { get; }
            public string? Height { get; }

            public InfoModel SetWidth(string? width) => new InfoModel(Channel, width, Height);
            public InfoModel SetHeight(string? height) => new InfoModel(Channel, Width, height);
            public InfoModel SetChannel(string? channel) => new InfoModel(channel, Width, Height);
        }
    }
}
