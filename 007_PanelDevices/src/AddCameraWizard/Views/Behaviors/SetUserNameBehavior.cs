/*
 * Copies a TextBox's text into the UserName dependency property on every change, so anything bound
 * to UserName follows the text as typed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

using Loggers;

namespace PanelDevices.AddCameraWizard.Views.Behaviors
{
    internal class SetUserNameBehavior : ReloadBehavior<TextBox>
    {
        public static readonly DependencyProperty UserNameProperty = PropDpEx.Register("UserName");

        public string UserName
        {
            get => (string)GetValue(UserNameProperty);
            set => SetValue(UserNameProperty, value);
        }

        /// <summary>
        /// The constructor is not overridden here, so no property is handed to the base.
        /// </summary>
        protected override IDisposable RunAction() => AssociatedObject.ObserveTextChanged().Subscribe(
                _ => UserName = AssociatedObject.Text,
                e => LoggerEx.Log(e));
    }
}
