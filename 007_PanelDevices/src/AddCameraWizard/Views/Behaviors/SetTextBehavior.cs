/*
 * Sends a TextBox's full text to a bound command on every text change, one call per keystroke,
 * with no throttling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

using Loggers;

namespace PanelDevices.AddCameraWizard.Views.Behaviors
{
    internal class SetTextBehavior : ReloadBehavior<TextBox>
    {
        public static readonly DependencyProperty SetTextCommandProperty = PropDpEx.Register("SetTextCommand");

        public IObservableCommand<string> SetTextCommand
        {
            get => (IObservableCommand<string>)GetValue(SetTextCommandProperty);
            set => SetValue(SetTextCommandProperty, value);
        }

        public SetTextBehavior()
            : base(SetTextCommandProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            return AssociatedObject.ObserveTextChanged().Subscribe(
                _ => SetTextCommand.Execute(AssociatedObject.Text),
                e => LoggerEx.Log(e));
        }
    }
}
