/*
 * Executes a bound command, with a null parameter, on each key-up in a TextBox, and logs whether
 * the command is bound.
 */
using System;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

using Loggers;

namespace PanelDevices.AddCameraWizard.Views.Behaviors
{
    internal class KeyDownBehavior : ReloadBehavior<System.Windows.Controls.TextBox>
    {
        public static readonly DependencyProperty UpdateCommandProperty = PropDpEx.Register("UpdateCommand");

        public ICommand UpdateCommand
        {
            get => (ICommand)GetValue(UpdateCommandProperty);
            set => SetValue(UpdateCommandProperty, value);
        }

        /// <summary>
        /// UpdateCommandProperty is handed to the base behavior.
        /// </summary>
        public KeyDownBehavior()
            : base(UpdateCommandProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            return AssociatedObject.ObserveKeyUp(true).Subscribe(
                _ =>
                {
                    LoggerEx.Log($"KEY DOWN  UpdateCommand == null {UpdateCommand == null}");
                    // When no command is bound, the key is logged and otherwise ignored.
                    UpdateCommand?.Execute(null);
                },
                e => LoggerEx.Log(e));
        }
    }
}
