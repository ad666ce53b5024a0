namespace Ixnotro.Common.Ui.Behaviors
{
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Ixnotro.Common.Ui.AttachedProperties;
    using Loggers;
    using UtilsDisposables;
    using UtilsWpf;
    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// BEhavior to manage the <see cref="DateTimePicker.Value"/> property correctly.
    /// When ever the Value is not initialized the <see cref="SetDateTimeValueBehavior.Value"/> dependency property is used to set the initial value.
    /// </summary>
    public class SetDateTimeValueBehavior : ReloadBehavior<FrameworkElement>
    {
        /// <summary>
        /// Identifies the <see cref="SetDateTimeValueBehavior.Host"/> dependency property
        /// </summary>
        public static readonly DependencyProperty HostProperty = PropDpEx.Register(nameof(Host));

        /// <summary>
        /// Identifies the <see cref="SetDateTimeValueBehavior.Value"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ValueProperty = PropDpEx.Register(nameof(Value));

        /// <summary>
        /// Initializes a new instance of the <see cref="SetDateTimeValueBehavior"/> class.
        /// </summary>
        public SetDateTimeValueBehavior() : base(
            HostProperty)
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="DateTimePicker"/>
        /// </summary>
        public DateTimePicker Host
        {
            get => (DateTimePicker)GetValue(HostProperty);
            set => SetValue(HostProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="DateTime"/> value:
        /// The steps perform:<br/><br/>
        /// (1) Host <see cref="DateTimePicker.Value"/> is set to this value<br/>
        /// (2) On every change [from the <see cref="DateTimePicker"/>] execute the command in the attached property <see cref="ControlAttached.CommandProperty"/>
        /// </summary>
        public DateTime Value
        {
            get => (DateTime)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <inheritdoc />
        protected override IDisposable RunAction()
        {
            var c = new CompositeTrack();
            // The command is read from the host here, so a missing host throws before any
            // subscription is made.
            var command = Host.GetValue(ControlAttached.CommandProperty) as ICommand;
            // Without an attached command nothing is wired at all, not even the initial value or
            // the loaded refresh.
            if (command == null)
            {
                return Disposable.Empty;
            }

            // StartWith pushes the current value first, so the picker is set right away and then
            // on every later change of this property.
            SafeEx.Subscribe(
                this.FromDependencyProperty<DateTime>(ValueProperty).StartWith(Value),
                it => { Host.Value = it; },
                e => { e.Log(); },
                c);
            // Once the host is loaded its value is re-evaluated, so a value set before loading is
            // applied to the picker.
            SafeEx.Subscribe(
                Host.ObserveLoaded(),
                _ => { Host.InvalidateProperty(DateTimePicker.ValueProperty); },
                e => { e.Log(); },
                c);
            // This also fires when the value is set from the bound value above, so the command
            // runs for those changes too, not only for user edits.
            SafeEx.Subscribe(
                Host.ObserveValueChanged(),
                _ => { command.Execute(Host.Value); },
                e => { e.Log(); },
                c);
            // Disposing the returned track removes all three subscriptions together.
            return c;
        }
    }
}
