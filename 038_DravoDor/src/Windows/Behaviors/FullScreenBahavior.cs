/*
 * Toggles a window between full screen and its starting state with the F11 key. RunAction records
 * the window's topmost flag, window style and state, binds F11 to a command, and returns the
 * command subscription as the behavior's disposable. Entering full screen makes the window
 * topmost, borderless and maximized; leaving restores the recorded values.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Loggers;

using Microsoft.Xaml.Behaviors;

using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.Windows.Behaviors
{
    internal class FullScreenBahavior : ReloadBehavior<Window>
    {
        protected override IDisposable RunAction()
        {
            var cmp = new UtilsDisposables.CompositeTrack();
            // These values are read once, when RunAction runs, so leaving full screen restores the
            // settings from that moment, not any later change.
            var defaultStyle = AssociatedObject.Style;
            var defaultResizeMode = AssociatedObject.ResizeMode;
            var defaultTopMost = AssociatedObject.Topmost;
            var defaultWindowStyle = AssociatedObject.WindowStyle;
            var defaultWindowState = AssociatedObject.WindowState;
            var lastStyle = AssociatedObject.Style;
            var isFullScreen = false;
            var command = new SubjectCommand<object>();
            // ModifierKeys.None means only a bare F11 press triggers the toggle.
            AssociatedObject.InputBindings.Add(new KeyBinding(command, Key.F11, ModifierKeys.None));
            // The toggle tracks whether full screen is active, so each press switches
            // between the full screen state and the captured starting values.
            return command.Subscribe(_ => 
            {
                if (!isFullScreen)
                {
                    AssociatedObject.Topmost = true;
                    AssociatedObject.WindowStyle = WindowStyle.None;
                    AssociatedObject.WindowState = WindowState.Maximized;
                    isFullScreen = true;
                }
                else
                {
                    AssociatedObject.Topmost = defaultTopMost;
                    AssociatedObject.WindowStyle = defaultWindowStyle;
                    AssociatedObject.WindowState = defaultWindowState;
                    isFullScreen = false;
                }                    
            }, ex => ex.Log());
        }
    }

}
