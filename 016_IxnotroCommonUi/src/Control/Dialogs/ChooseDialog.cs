/*
 * Holds a pickable entry (ChooseViewModel) and a dialog (ChooseDialog) that shows a collection of
 * such entries. The dialog closes with Close(true) on Yes and Close(false) on No. Entries hold
 * their own checked state, so callers read the choices from Items after the dialog closes. Command
 * subscriptions are released in OnClosed.
 */
using System;
using System.Collections;
using System.Windows;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    /// <summary>
    /// Value is a dependency property so the view can bind and toggle it. Data, Name and Default
    /// are fixed at construction.
    /// </summary>
    public class ChooseViewModel : DependencyObject
    {
        public Boolean Value
        {
            get { return (Boolean)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Object Data { get; }
        public String Name { get; }
        public Boolean Default { get; }

        public ChooseViewModel(Object data, String name, Boolean value, Boolean @default)
        {
            Data = data;
            Name = name;
            // ValueProperty is declared below the constructor, but static field initializers run
            // before any instance is built, so this setter already has a registered property.
            Value = value;
            Default = @default;
        }

        public static readonly DependencyProperty ValueProperty = PropDpEx.Register(o => o.Value);
    }
    public class ChooseDialog : DialogWindow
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
        /// Typed as a non-generic ICollection, so the dialog accepts any item type. Each item's
        /// checked state stays inside the item itself.
        /// </summary>
        public ICollection Items
        {
            get { return (ICollection)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Collects the Yes and No subscriptions. OnClosed disposes them, and any error during that
        /// is logged.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public ChooseDialog()
        {
            YesCommand = new SubjectCommand<Object>();
            NoCommand = new SubjectCommand<Object>();

            // Yes passes true to Close and No passes false. The command argument is ignored in
            // both cases.
            YesCommand.Subscribe(_ => Close(true), e => e.Log(), _disposables);

            NoCommand.Subscribe(_ => Close(false), e => e.Log(), _disposables);
        }

        protected override void OnClosed(EventArgs e_)
        {
            base.OnClosed(e_);
            _disposables.Dispose(e => e.Log());
        }
    }
}
