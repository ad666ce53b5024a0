/*
 * A dialog that shows a caption together with an arbitrary ContentControl. CloseCommand is created
 * in the constructor and calls Close() when executed. OnClosed disposes that subscription after
 * the base close handling has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    public class InfoContentDialog : DialogWindow
    {
        public static readonly DependencyProperty CaptionProperty = PropDpEx.Register(o => o.Caption);
        public static readonly DependencyProperty CloseCommandProperty = PropDpEx.Register(o => o.CloseCommand);
        public static readonly DependencyProperty InfoContentProperty = PropDpEx.Register(o => o.InfoContent);

        /// <summary>
        /// Holds the caller's own control, displayed as the dialog body. Setting it to null leaves
        /// the body empty.
        /// </summary>
        public ContentControl InfoContent
        {
            get => (ContentControl)GetValue(InfoContentProperty);
            set => SetValue(InfoContentProperty, value);
        }

        public String Caption
        {
            get => (String)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public IObservableCommand<Object> CloseCommand
        {
            get { return (IObservableCommand<Object>)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        /// <summary>
        /// Keeps the CloseCommand subscription so it can be disposed once the window has closed.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public InfoContentDialog()
        {
            CloseCommand = new SubjectCommand<Object>();

            // The command argument is ignored. Errors from the command stream are logged instead
            // of closing the window.
            CloseCommand.Subscribe(_ => Close(), e => e.Log(), _disposables);
        }

        protected override void OnClosed(EventArgs e_)
        {
            base.OnClosed(e_);
            // Disposal errors are logged, so closing never throws from this step.
            _disposables.Dispose(e => e.Log());
        }
    }
}
