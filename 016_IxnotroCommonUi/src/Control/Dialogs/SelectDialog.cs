/*
 * Holds a selectable item model (SelectModel) and a multi-item dialog (SelectDialog). Each item's
 * Value is a bindable flag the view toggles. The dialog passes true to Close on Yes and false on
 * No; callers then read the flags from Items. The subscriptions made in the constructor are
 * disposed in OnClosed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Ixnotro.Common.Ui.Annotations;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    public class SelectModel : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = PropDpEx.Register(o => o.Value);


        /// <summary>
        /// A dependency property, so WPF bindings are notified of changes through the
        /// dependency-property system. Defaults to the value passed to the constructor.
        /// </summary>
        public Boolean Value
        {
            get { return (Boolean)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Data and Name are set once in the constructor and never change.
        /// </summary>
        public Object Data { get; }

        public String Name { get; }


        public SelectModel(Object data, String name, Boolean value)
        {
            Name = name;
            Data = data;
            Value = value;
        }

        #region INPC

        /// <summary>
        /// Any method can call OnPropertyChanged, as the pattern requires, with CallerMemberName
        /// filling in the caller's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
    public class SelectDialog : DialogWindow
    {
        public static readonly DependencyProperty CaptionProperty = PropDpEx.Register(o => o.Caption);
        public static readonly DependencyProperty YesCommandProperty = PropDpEx.Register(o => o.YesCommand);
        public static readonly DependencyProperty NoCommandProperty = PropDpEx.Register(o => o.NoCommand);
        public static readonly DependencyProperty ItemsProperty = PropDpEx.Register(o => o.Items);

        public String Caption
        {
            get => (String)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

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
        /// Accepts any collection. It is expected to hold SelectModel items, but the code does not
        /// enforce that.
        /// </summary>
        public ICollection Items
        {
            get { return (ICollection)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Tracks both command subscriptions so they are released together once the window has
        /// closed.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public SelectDialog()
        {
            YesCommand = new SubjectCommand<Object>();
            NoCommand = new SubjectCommand<Object>();

            // Yes ends with true and No with false. The command argument is ignored, and stream
            // errors are only logged.
            YesCommand.Subscribe(_ => Close(true), e => e.Log(), _disposables);

            NoCommand.Subscribe(_ => Close(false), e => e.Log(), _disposables);
        }

        protected override void OnClosed(EventArgs e_)
        {
            base.OnClosed(e_);
            // Runs after base.OnClosed. Exceptions raised during disposal are logged.
            _disposables.Dispose(e => e.Log());
        }
    }
}
