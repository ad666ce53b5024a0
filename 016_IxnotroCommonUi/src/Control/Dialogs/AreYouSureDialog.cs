/*
 * A yes/no confirmation dialog. Its two commands are created in the constructor and can be bound
 * from the view. Yes calls Close(true) and No calls Close(false). Both subscriptions are handed to
 * _disposables, which is disposed once the window has closed.
 */
using System;
using System.Windows;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    public class AreYouSureDialog : DialogWindow
    {
        public static readonly DependencyProperty CaptionProperty = PropDpEx.Register(o => o.Caption);
        public static readonly DependencyProperty DirectLinkProperty = PropDpEx.Register(o => o.DirectLink);
        public static readonly DependencyProperty YesCommandProperty = PropDpEx.Register(o => o.YesCommand);
        public static readonly DependencyProperty NoCommandProperty = PropDpEx.Register(o => o.NoCommand);

        public String Caption
        {
            get => (String)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public String DirectLink
        {
            get => (String)GetValue(DirectLinkProperty);
            set => SetValue(DirectLinkProperty, value);
        }

        /// <summary>
        /// The constructor replaces any default with a new SubjectCommand. Assigning a different
        /// command afterwards leaves the constructor's Close subscription on the old one.
        /// </summary>
        public IObservableCommand<Object> YesCommand
        {
            get { return (IObservableCommand<Object>)GetValue(YesCommandProperty); }
            set { SetValue(YesCommandProperty, value); }
        }

        public IObservableCommand<Object> NoCommand
        {
            get { return (IObservableCommand<Object>)GetValue(NoCommandProperty); }
            set { SetValue(NoCommandProperty, value); }
        }

        /// <summary>
        /// Holds the Yes and No subscriptions so OnClosed can release them together.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public AreYouSureDialog()
        {
            YesCommand = new SubjectCommand<Object>();
            NoCommand = new SubjectCommand<Object>();

            YesCommand.Subscribe(_ => Close(true), e => e.Log(), _disposables);

            NoCommand.Subscribe(_ => Close(false), e => e.Log(), _disposables);
        }

        protected override void OnClosed(EventArgs __)
        {
            base.OnClosed(__);
            // Runs after base.OnClosed. Errors raised while disposing are logged, not thrown.
            _disposables.Dispose(e => e.Log());
        }
    }
}
