/*
 * Keeps a list of discovered IP addresses in step with an incoming stream and reports the IP the
 * user enters or types. Start applies each pushed array to Addresses as a diff keyed by the
 * address text, and merges the strings from SetCameraIpCommand and the IpText property changes
 * into one output with nulls removed. IpAddressViewModel wraps one address and lets a replaceable
 * name source drive its Name property.
 */
using System;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Loggers;
using PanelDevices.Config;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
namespace PanelDevices.AddCameraWizard.ViewModels.IpAddressMatch
{
    internal class IpAddressMatchViewModel : DependencyObject
    {
        public static readonly DependencyProperty SelectedProperty = PropDpEx.Register<IpAddressMatchViewModel, IpAddressViewModel>("Selected");
        public static readonly DependencyProperty IpTextProperty = PropDpEx.Register<IpAddressMatchViewModel, string>("IpText");
        public static readonly DependencyProperty OnKeyPressCommandProperty = PropDpEx.Register<IpAddressMatchViewModel, IObservableCommand<object>>("OnKeyPressCommand");

        public IpAddressViewModel Selected
        {
            get { return (IpAddressViewModel) GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public string IpText
        {
            get { return (string) GetValue(IpTextProperty); }
            set { SetValue(IpTextProperty, value); }
        }

        public UtilsWpf.ObservableRangeCollection<IpAddressViewModel> Addresses { get; }
        public IObservableCommand<string> SetCameraIpCommand { get; }
        public IObservableCommand<object> SelectItemCommand { get; }

        public IObservableCommand<object> OnKeyPressCommand
        {
            get { return (IObservableCommand<object>) GetValue(OnKeyPressCommandProperty); }
            set { SetValue(OnKeyPressCommandProperty, value); }
        }

        public IpAddressMatchViewModel()
        {
            Addresses = new UtilsWpf.ObservableRangeCollection<IpAddressViewModel>();
            OnKeyPressCommand = new SubjectCommand<object>();
            SetCameraIpCommand = new SubjectCommand<string>();
            SelectItemCommand = new SubjectCommand<object>();

        }
        public IObservable<string> Start(IObservable<IpAddressViewModel[]> obsIpAddresses)
        {
            var add = obsIpAddresses.DoSafe(it =>
            {
                // Both sides are compared by IPAddress.ToString(); Addresses is changed only
                // through the ToAdd and ToRemove results and is never cleared wholesale.
                var res = Addresses.UpdateJoin(it, i => i.IpAddress.ToString(), i => i.IpAddress.ToString());

                Addresses.AddCollection(res.ToAdd.ToArray());
                Addresses.RemoveCollection(res.ToRemove.ToArray());
            }, e => e.Log());

            // IpText changes pass through as emitted; DoSafe here only adds error logging.
            var textChanged = this.FromDependencyProperty<string>(IpTextProperty).DoSafe(i =>
            {
            }, e => e.Log());

            // add contributes only nulls, so it is merged in so that the address sync runs for as
            // long as the output is subscribed.
            return Observable.Merge(
                    SetCameraIpCommand,
                    textChanged,
                    add.Select(_ => (string) null))
                .Where(it => it != null);

        }
    }

    /// <summary>
    /// One address entry: the model, its IP, and a Name that follows whichever name source was set
    /// last.
    /// </summary>
    public class IpAddressViewModel : DependencyObject
    {
        public static readonly DependencyProperty NameProperty =
            PropDpEx.Register<IpAddressViewModel, string>(nameof(Name));

        public IpAddressModel Model { get; }
        public IPAddress IpAddress { get; }

        /// <summary>
        /// Holds the current name source; ObserveName follows whichever observable was pushed last,
        /// and Switch drops the previous one.
        /// </summary>
        private readonly BehaviorSubject<IObservable<string>> _subjName;
        public IObservable<string> ObserveName => _subjName.Switch();

        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public IpAddressViewModel(IpAddressModel model)
        {
            Model = model;
            // The initial source yields model.Name once and does not write the Name property; only
            // sources given to SetObservable do that.
            _subjName = new BehaviorSubject<IObservable<string>>(Observable.Return(model.Name));
            IpAddress = model.IpAddress;
        }

        public void SetObservable(IObservable<string> name)
        {
            // Name is written only while something subscribes to ObserveName, because the DoSafe
            // side effect runs inside the switched subscription.
            _subjName.OnNext(name.DoSafe(n => Name = n, e => e.Log())  );
        }
    }
}
