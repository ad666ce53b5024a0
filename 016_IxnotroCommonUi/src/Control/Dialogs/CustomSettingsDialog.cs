/*
 * A modal settings dialog that hosts caller-supplied content under a caption and closes with a yes
 * or no result. The constructor creates both commands and subscribes them to Close, passing true
 * for Yes and false for No. SetValid lets the hosted content enable or disable the Yes command.
 * Both subscriptions are held in one composite and released when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    public class CustomSettingsDialog : DialogWindow
    {
        public static readonly DependencyProperty CaptionProperty =
            PropDpEx.Register(nameof(Caption));
        public static readonly DependencyProperty YesCommandProperty =
            PropDpEx.Register(nameof(YesCommand));
        public static readonly DependencyProperty NoCommandProperty =
            PropDpEx.Register(nameof(NoCommand));


        public static readonly DependencyProperty CustomContentProperty =
            PropDpEx.Register(nameof(CustomContent));


        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }
        private readonly CompositeTrack _disposables = new CompositeTrack();


        public IObservableCommand<object> YesCommand
        {
            get => (IObservableCommand<object>)GetValue(YesCommandProperty);
            set => SetValue(YesCommandProperty, value);
        }


        public IObservableCommand<object> NoCommand
        {
            get => (IObservableCommand<object>)GetValue(NoCommandProperty);
            set => SetValue(NoCommandProperty, value);
        }

        public System.Windows.Controls.Control CustomContent
        {
            get => (System.Windows.Controls.Control)GetValue(CustomContentProperty);
            set => SetValue(CustomContentProperty, value);
        }

        /// <summary>
        /// YesCommand is created in the constructor, so this works from construction onward unless
        /// a caller replaces YesCommand with null.
        /// </summary>
        public void SetValid(bool valid)
        {
            YesCommand.SetCanExecute(valid);
        }

        public CustomSettingsDialog()
        {
            YesCommand = new SubjectCommand<object>();
            NoCommand = new SubjectCommand<object>();

            // Both subscriptions are added to _disposables, so they live until OnClosed; errors
            // raised through a command are logged instead of thrown.
            YesCommand.Subscribe(_ => { Close(true); }, (System.Exception e) => { LoggerEx.Log(e); }, _disposables);
            NoCommand.Subscribe(_ => { Close(false); }, (System.Exception e) => { LoggerEx.Log(e); }, _disposables);

        }

        protected override void OnClosed(EventArgs e_)
        {
            base.OnClosed(e_);

            // Disposal comes after the base close handling, and any exception from an individual
            // subscription is logged.
            _disposables.Dispose((System.Exception e) => { LoggerEx.Log(e); });
        }
    }
}
