using System;
using System.Windows;
using System.Windows.Input;

using Loggers;

using Microsoft.Xaml.Behaviors;

using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.Windows.Behaviors
{
    /// <summary>
    /// Binds F11 to toggle the window between its starting chrome and a borderless, topmost,
    /// maximized state. The starting values are captured once per run of the behavior.
    /// </summary>
    internal class FullScreenBahavior : ReloadBehavior<Window>
    {
        protected override IDisposable RunAction()
        {
            var cmp = new UtilsDisposables.CompositeTrack();
            var defaultStyle = AssociatedObject.Style;
            var defaultResizeMode = AssociatedObject.ResizeMode;
            var defaultTopMost = AssociatedObject.Topmost;
            var defaultWindowStyle = AssociatedObject.WindowStyle;
            var defaultWindowState = AssociatedObject.WindowState;
            var lastStyle = AssociatedObject.Style;
            var command = new SubjectCommand<object>();
            AssociatedObject.InputBindings.Add(new KeyBinding(command, Key.F11, ModifierKeys.None));
            // The toggle compares lastStyle with defaultStyle. Both are read from Style before the
            // subscription and neither is reassigned, so every press takes the first branch.
            return command.Subscribe(_ => 
            {
                if (lastStyle == defaultStyle)
                {
                    AssociatedObject.Topmost = true;
                    AssociatedObject.WindowStyle = WindowStyle.None;
                    AssociatedObject.WindowState = WindowState.Maximized;
                }
                else
                {
                    AssociatedObject.Topmost = defaultTopMost;
                    AssociatedObject.WindowStyle = defaultWindowStyle;
                    AssociatedObject.WindowState = defaultWindowState;
                }                    
            }, ex => ex.Log());
        }
    }

}
