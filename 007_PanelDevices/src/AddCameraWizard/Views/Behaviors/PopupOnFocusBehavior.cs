/*
 * FocusComboboxBehavior makes a Popup act as a drop-down for a host TextBox. It opens the popup
 * when the host loads while focused, on a click and on text change. It closes it on unload, 200 ms
 * after focus loss, and 100 ms after the list selection changes. Static CurrentOpen tracks one
 * popup for every instance, and SetCurrentOpen closes the previous popup when another is opened.
 * FocusBorderBehavior clears keyboard focus when its Border is clicked, so a focused host's
 * lost-focus handler then closes its popup.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using UtilsDisposables;
using UtilsWpf;

using Loggers;

namespace PanelDevices.AddCameraWizard.Views.Behaviors
{
    public class FocusComboboxBehavior : ReloadBehavior<Popup>
    {
        public static readonly System.Windows.DependencyProperty ItemsProperty = PropDpEx.Register("Items");
        public static readonly System.Windows.DependencyProperty ListItemsProperty = PropDpEx.Register("ListItems");
        public static readonly System.Windows.DependencyProperty HostProperty = PropDpEx.Register("Host");

        /// <summary>
        /// Closes the tracked popup but leaves CurrentOpen pointing at it.
        /// </summary>
        public static void HidePopup()
        {
            if (CurrentOpen != null)
                CurrentOpen.IsOpen = false;
        }

        /// <summary>
        /// Static, so it is shared by every instance rather than held per behavior.
        /// </summary>
        static Popup? CurrentOpen { get; set; }

        public ICollection Items
        {
            get => (ICollection)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public ListBox ListItems
        {
            get => (ListBox)GetValue(ListItemsProperty);
            set => SetValue(ListItemsProperty, value);
        }

        /// <summary>
        /// Passing the already tracked popup just keeps it open; passing null closes the previous
        /// one and clears tracking.
        /// </summary>
        public static void SetCurrentOpen(Popup? pop)
        {
            if (CurrentOpen != null && CurrentOpen != pop)
            {
                CurrentOpen.IsOpen = false;
            }
            if (pop != null)
                pop.IsOpen = true;
            CurrentOpen = pop;
        }

        public TextBox? Host
        {
            get => (TextBox?)GetValue(HostProperty);
            set => SetValue(HostProperty, value);
        }

        /// <summary>
        /// Host and ListItems go to the base; Items is not passed.
        /// </summary>
        public FocusComboboxBehavior()
            : base(HostProperty,ListItemsProperty)
        {
        }

        [SuppressMessage("ReSharper", "ArgumentsStyleOther")]
        protected override IDisposable RunAction()
        {
            // Every subscription below is added to c, so disposing the returned value ends all of
            // them.
            var c = new CompositeTrack();

            Host.ObserveUnloaded().Subscribe(
                _ => AssociatedObject.IsOpen = false,
                e => LoggerEx.Log(e), c
                );

            Host.ObserveLoaded().Subscribe(
                _ =>
                {
                    if (Host.IsFocused)
                        AssociatedObject.IsOpen = true;
                },
                e => LoggerEx.Log(e), c
            );

            // Throttle emits on a timer thread, so ObserveOn brings the close back to the UI
            // context; focus changes within 200 ms collapse into one.
            Host.ObserveLostKeyboardFocus().Throttle(TimeSpan.FromMilliseconds(200)).ObserveOn(SynchronizationContext.Current).Subscribe(
                 it =>
                {
                    if (AssociatedObject.IsOpen) AssociatedObject.IsOpen = false;
                },
                e => LoggerEx.Log(e), c
            );

            // Closes the popup after the user picks an item, once 100 ms pass with no further
            // selection change.
            ListItems.ObserveSelectionChanged().Throttle(TimeSpan.FromMilliseconds(100)).ObserveOn(SynchronizationContext.Current).Subscribe(
                i =>
                {
                    if (AssociatedObject.IsOpen) AssociatedObject.IsOpen = false;
                },
                e => LoggerEx.Log(e), c
                );

            // Reopens the popup when the host is clicked again, for example after a selection
            // closed it while focus stayed.
            Host.ObserveMouseLeftButtonUpPreview().Subscribe(
                _ =>
                {
                    if (!AssociatedObject.IsOpen) AssociatedObject.IsOpen = true;
                },
                e => LoggerEx.Log(e),c
            );

            Host.ObserveTextChanged().Subscribe(
                _ =>
                {
                    if (!AssociatedObject.IsOpen)
                        AssociatedObject.IsOpen = true;
                },
                e => LoggerEx.Log(e), c
            );

            return c;
        }
    }

    public class FocusBorderBehavior : ReloadBehavior<Border>
    {
        protected override IDisposable RunAction()
        {
            // Clicking the border drops keyboard focus from whatever holds it.
            return AssociatedObject.ObserveMouseLeftButtonDown().Subscribe(
                _ => System.Windows.Input.Keyboard.ClearFocus(),
                e => LoggerEx.Log(e)
            );
        }
    }
}
