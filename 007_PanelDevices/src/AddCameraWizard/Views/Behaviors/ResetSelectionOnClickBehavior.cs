/*
 * Clears keyboard focus on a ListBox whenever the left mouse button goes down on it or its
 * selection changes. RunAction subscribes to both event streams, collects the two subscriptions in
 * one CompositeTrack and returns that track as the behavior's disposable result.
 */
using System;
using Ixnotro.Common.Ui.Behaviors;
using Loggers;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UtilsDisposables;
using UtilsWpf;

#nullable enable

namespace PanelDevices.AddCameraWizard.Views.Behaviors
{
    internal class ResetSelectionOnClickBehavior : ReloadBehavior<ListBox>
    {
        public static readonly DependencyProperty NextFocusProperty =
            PropDpEx.Register(nameof(NextFocus));

        public FrameworkElement? NextFocus
        {
            get => (FrameworkElement?)GetValue(NextFocusProperty);
            set => SetValue(NextFocusProperty, value);
        }

        /// <summary>
        /// Both subscriptions are handed the same track, so the one returned value covers both
        /// streams; errors raised by either stream are passed to e.Log().
        /// </summary>
        protected override IDisposable RunAction()
        {
            var track = new CompositeTrack();

            AssociatedObject
                .ObserveMouseLeftButtonDown(true)
                .Subscribe(_ =>
                    {
                        Keyboard.ClearFocus();
                    },
                    e => e.Log(),
                    track);

            AssociatedObject
                .ObserveSelectionChanged()
                .Subscribe(_ =>
                    {
                        Keyboard.ClearFocus();
                    },
                    e => e.Log(),
                    track);

            return track;
        }
    }
}
