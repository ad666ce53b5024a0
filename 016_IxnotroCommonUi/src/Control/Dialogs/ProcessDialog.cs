/*
 * Shows a progress dialog while another observable runs. Start opens the dialog through the
 * presenter and returns a stream merging the work's results with a cancellation. A Cancel press
 * emits the caller's default value into that stream. Start does not close the dialog itself.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    public class ProcessDialog : DialogWindow
    {
        public static readonly DependencyProperty CaptionProperty = PropDpEx.Register(o => o.Caption);

        public String Caption
        {
            get => (String)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public IObservableCommand<Object> CancelCommand { get; }
        /// <summary>
        /// Set only through the constructor, for the view to read.
        /// </summary>
        public Boolean CanCancel { get; }

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public ProcessDialog(Boolean canCancel = true)
        {
            CanCancel = canCancel;
            CancelCommand = new SubjectCommand<Object>();
        }

        /// <summary>
        /// Call this on the thread whose SynchronizationContext results should be delivered to,
        /// since Current is read at this point. Each cancel press yields defValue, e.g. null or 0.
        /// </summary>
        public IObservable<T> Start<T>(Interfaces.IContentPresenter iPresenter, IObservable<T> observeData, T defValue)
        {
            iPresenter.Show(this, true, false);

            return observeData.ObserveOnSafe(SynchronizationContext.Current)
                .Merge(CancelCommand.Select(_ => defValue, e => e.Log()));
        }

        protected override void OnClosed(EventArgs e_)
        {
            base.OnClosed(e_);
            // Disposal errors are logged, not thrown.
            _disposables.Dispose(e => e.Log());
        }
    }
}
