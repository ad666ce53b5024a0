/*
 * Holds bitrate and frames-per-second as WPF dependency properties and exposes, through Start, one
 * stream that emits a Unit whenever either property's stream emits. The recording states that own
 * this model read Bitrate and Fps through forwarding properties and merge Start into their own
 * streams.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;

using UtilsWpf;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class EncodingSettingsViewModel : DependencyObject
    {
        #region Public properties

        public int Bitrate
        {
            get => (int)GetValue(BitrateProperty);
            set => SetValue(BitrateProperty, value);
        }

        public int Fps
        {
            get => (int)GetValue(FpsProperty);
            set => SetValue(FpsProperty, value);
        }
        
        #endregion

        #region Data

        public static readonly DependencyProperty BitrateProperty = PropDpEx.Register(nameof(Bitrate), 1000);
        public static readonly DependencyProperty FpsProperty = PropDpEx.Register(nameof(Fps), 15);

        #endregion

        #region Public methods

        /// <summary>
        /// The values are dropped by the Unit mapping, so subscribers must read the properties
        /// back.
        /// </summary>
        public IObservable<Unit> Start() =>
            FrameworkElementEx.FromDependencyProperty<int>(this, BitrateProperty).Select(_ => Unit.Default).Merge(
            FrameworkElementEx.FromDependencyProperty<int>(this, FpsProperty).Select(_ => Unit.Default));

        #endregion
    }
}
