/*
 * A dialog showing a caption and a plain text message. CloseCommand is created in the constructor
 * and calls Close() when executed, with no result value. The subscription is released in OnClosed.
 */
using System;
using System.Windows;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    public class InfoDialog : DialogWindow
    {
        public static readonly DependencyProperty CaptionProperty = PropDpEx.Register(o => o.Caption);
        public static readonly DependencyProperty InfoProperty = PropDpEx.Register(o => o.Info);

        public static readonly DependencyProperty CloseCommandProperty = PropDpEx.Register(o => o.CloseCommand);

        public String Caption
        {
            get => (String)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public String Info
        {
            get => (String)GetValue(InfoProperty);
            set => SetValue(InfoProperty, value);
        }

        /// <summary>
        /// Replacing this command after construction drops the Close behaviour, because only the
        /// constructor's instance is subscribed.
        /// </summary>
        public IObservableCommand<Object> CloseCommand
        {
            get { return (IObservableCommand<Object>)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        private readonly CompositeTrack _disposables = new CompositeTrack();
        public InfoDialog()
        {
            CloseCommand = new SubjectCommand<Object>();

            // The subscription is handed to _disposables. Errors on the command stream are logged.
            CloseCommand.Subscribe(_ => Close(), e => e.Log(), _disposables);
        }

        protected override void OnClosed(EventArgs e_)
        {
            base.OnClosed(e_);
            // Runs only after base.OnClosed. Any disposal error is logged.
            _disposables.Dispose(e => e.Log());
        }
    }
}
