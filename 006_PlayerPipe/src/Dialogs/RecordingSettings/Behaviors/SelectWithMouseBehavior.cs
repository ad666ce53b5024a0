/*
 * Makes a left-button press on the element, or entering it with the left button held, execute
 * Command with the opposite of Enabled. Sweeping the pressed mouse across several elements flips
 * each one entered. The bool parameter matches what LinkedTimeInterval.SwichEnable accepts.
 */
using System;
using System.Windows;
using System.Windows.Input;
using UtilsDisposables;
using UtilsWpf;


namespace Player.Pipe.Dialogs.RecordingSettings.Behaviors
{
    internal class SelectWithMouseBehavior : ReloadBehavior<FrameworkElement>
    {
        #region DPs

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public static readonly DependencyProperty CommandProperty = PropDpEx.Register(nameof(Command));
        public static readonly DependencyProperty EnabledProperty = PropDpEx.Register(nameof(Enabled));

        #endregion

        public SelectWithMouseBehavior():
            base(CommandProperty, EnabledProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            var disp = new CompositeTrack();
            var serialDisp = disp.AddNew(new SerialTrack());
            // Enabled is read when the event fires, so a cell currently true sends Execute(false).
            AssociatedObject.ObserveMouseLeftButtonDown()
                .Subscribe(
                    _ => Command.Execute(!Enabled),
                    e =>
                    {
                        Loggers.LoggerEx.Log(e);
                    },
                    disp);
            // Mouse-enter counts only while the left button is down; plain hovering changes
            // nothing.
            AssociatedObject.ObserveMouseEnter()
                .Where(_ => Mouse.LeftButton == MouseButtonState.Pressed,
                    e =>
                    {
                        Loggers.LoggerEx.Log(e);
                    })
                .Subscribe(
                    _ =>
                    {
                        Command.Execute(!Enabled);
                    },
                    e =>
                    {
                        Loggers.LoggerEx.Log(e);
                    },
                    disp);
            // Both subscriptions were attached to disp, so disposing this result unsubscribes
            // them.
            return disp;
        }
    }
}
