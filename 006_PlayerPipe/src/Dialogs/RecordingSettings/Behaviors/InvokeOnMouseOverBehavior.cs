/*
 * Forwards every change of the attached element's IsMouseOver to Command, passing the new bool as
 * the parameter, which is the form LinkedTimeInterval.MouseOverCommand accepts. CommandProperty is
 * handed to the base ReloadBehavior, which owns the subscription that RunAction returns.
 */
using System;
using System.Windows;
using System.Windows.Input;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;


namespace Player.Pipe.Dialogs.RecordingSettings.Behaviors
{
    internal class InvokeOnMouseOverBehavior : ReloadBehavior<FrameworkElement>
    {
        #region DPs

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly DependencyProperty CommandProperty = PropDpEx.Register(nameof(Command));

        #endregion

        public InvokeOnMouseOverBehavior():
            base(CommandProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            return AssociatedObject.FromDependencyProperty<bool>(UIElement.IsMouseOverProperty)
                .Subscribe(it => Command.Execute(it));
        }
    }
}
