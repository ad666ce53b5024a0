/*
 * Represents a start/stop pair of event types as a bindable row with an enabled flag, an
 * activation link text and a shared check-changed command. The owning view model matches incoming
 * pairs to rows by Comparer, so the key is built only from the two enum names.
 */
using Ixnotro.Common.Models;

using System.Windows;
using System.Windows.Input;

using UtilsWpf;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class LongEventPairViewModel : DependencyObject
    {
        #region Public properties

        /// <summary>
        /// Concatenates the two names with no separator, so HumanDetected and HumanGone give
        /// "HumanDetectedHumanGone", the same key UpdateLongEventTypes builds from a LongEventPair.
        /// </summary>
        public string Comparer => StartName + StopName;

        public string StartName { get; }

        public string StopName { get; }

        public EventTypeModels StartType { get; }

        public EventTypeModels StopType { get; }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public ICommand CheckChangedCommand { get; }

        public string ActivateLink
        {
            get => (string)GetValue(ActivateLinkProperty);
            set => SetValue(ActivateLinkProperty, value);
        }
        #endregion

        #region Data

        public static readonly DependencyProperty EnabledProperty = PropDpEx.Register(nameof(Enabled));
        public static readonly DependencyProperty ActivateLinkProperty = PropDpEx.Register(nameof(ActivateLink));

        #endregion

        #region Construction

        public LongEventPairViewModel(
            EventTypeModels startType,
            EventTypeModels stopType,
            bool enabled,
            ICommand checkChangedCommand)
        {
            CheckChangedCommand = checkChangedCommand;
            // Makes ActivateLink read as an empty string from construction onward.
            ActivateLink = "";
            StartName = startType.ToString();
            StopName = stopType.ToString();
            StartType = startType;
            StopType = stopType;
            Enabled = enabled;
        }

        #endregion
    }
}
