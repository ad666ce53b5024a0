/*
 * Shows the concrete stream URIs built from a chosen set of patterns and reports the pattern
 * behind the URI the user picks. SetPatterns fills Uris with one UriViewModel per pattern, and
 * SetInfo pushes channel and frame size to all of them. The IP and credential streams passed to
 * Start push address and login to all of them in the same way. Each UriViewModel rebuilds its Text
 * from its pattern whenever one of its inputs changes. Start's output carries the selected entry's
 * StreamUriPattern; the other streams are merged only for their side effects and emit null, which
 * is filtered out.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.CameraWizard;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
namespace PanelDevices.AddCameraWizard.ViewModels.UriSelector
{
    internal class UriSelectorViewModel : DependencyObject
    {
        public static readonly DependencyProperty UrisProperty = PropDpEx.Register<UriSelectorViewModel, UtilsWpf.ObservableRangeCollection<UriViewModel>>("Uris");
        public static readonly DependencyProperty SelectedProperty = PropDpEx.Register<UriSelectorViewModel, UriViewModel>("Selected");
        public static readonly DependencyProperty OnKeyPressCommandProperty = PropDpEx.Register<UriSelectorViewModel, IObservableCommand<object>>("OnKeyPressCommand");

        public UriViewModel Selected
        {
            get { return (UriViewModel) GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public UtilsWpf.ObservableRangeCollection<UriViewModel> Uris
        {
            get { return (UtilsWpf.ObservableRangeCollection<UriViewModel>) GetValue(UrisProperty); }
            set { SetValue(UrisProperty, value); }
        }

        public IObservableCommand<string> SetCameraUriCommand { get; }
        public IObservableCommand<object> SelectItemCommand { get; }

        public IObservableCommand<object> OnKeyPressCommand
        {
            get { return (IObservableCommand<object>) GetValue(OnKeyPressCommandProperty); }
            set { SetValue(OnKeyPressCommandProperty, value); }
        }

        public UriSelectorViewModel()
        {
            Uris = new UtilsWpf.ObservableRangeCollection<UriViewModel>();
            OnKeyPressCommand = new SubjectCommand<object>();
            SetCameraUriCommand = new SubjectCommand<string>();
            SelectItemCommand = new SubjectCommand<object>();
        }

        public IObservable<StreamUriPattern> Start(IObservable<string> observeIpAddress,
            IObservable<Credentials> observeCredentials)
        {
            // Any change to Selected, whether from the list binding or from SelectItemCommand,
            // emits that entry's pattern; clearing Selected gives null, which is dropped.
            var uriPattern = this.FromDependencyProperty<UriViewModel>(SelectedProperty)
                .Select(_ => Selected?.Model);

            var uriUiPattern = SelectItemCommand.Select(i =>
            {
                // Writing Selected here is what makes uriPattern emit; this branch itself returns
                // null.
                Selected = (UriViewModel) i;
                return (StreamUriPattern) null;
            }, e => e.Log());

            // Each new IP is applied to every current entry, rebuilding its Text; if Uris is null
            // the value is ignored.
            var ipAddressPattern = observeIpAddress.DoSafe(ip =>
            {
                var uris = Uris;
                if (uris == null)
                {
                    return;
                }
                uris.ForEach(u => u.SetIpAddress(ip), e => e.Log());
            }, e => e.Log());

            // Credentials are applied to every current entry in the same way as the IP, so each
            // entry's Text is rebuilt with the new user name and password.
            var credsPattern = observeCredentials.DoSafe(creds =>
            {
                var uris = Uris;
                if (uris == null)
                {
                    return;
                }
                uris.ForEach(u => u.SetCreds(creds), e => e.Log());
            }, e => e.Log());

            return Observable.Merge(uriPattern,
                    ipAddressPattern.Select(_ => (StreamUriPattern) null),
                    credsPattern.Select(_ => (StreamUriPattern) null),
                    uriUiPattern)
                .Where(it => it != null);
        }

        /// <summary>
        /// Changes only the entries already in Uris; entries created later by SetPatterns take
        /// these values from their own arguments.
        /// </summary>
        public void SetInfo(string channel, string width, string height)
        {
            Uris.ForEach(i => i.SetInfo(channel, width, height), e => e.Log());
        }

        public void SetPatterns(string ipAddress, StreamUriPattern[] models, Credentials creds,
            string channel, string width,
            string height)
        {
            // Replaces the whole list, so entries from an earlier pattern set, along with any IP
            // or credentials Start applied to them, are discarded; the new entries start from the
            // arguments given here.
            Uris.Clear();
            Uris.AddCollection(
                models
                    .Select(it => new UriViewModel(ipAddress, creds, it, channel, width, height))
                    .ToArray()
            );
        }
    }

    /// <summary>
    /// One candidate URI: it keeps the latest IP, credentials, channel and size, and re-renders
    /// Text whenever any of them changes.
    /// </summary>
    internal class UriViewModel : DependencyObject
    {
        public static readonly DependencyProperty TextProperty = PropDpEx.Register<UriViewModel, string>("Text");

        private string _ip;
        private string _channel;
        private string _width;
        private string _height;

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }


        public StreamUriPattern Model { get; }

        public string Ip => _ip;

        private Credentials _creds = new Credentials();

        public UriViewModel(string ipAddress, Credentials creds, StreamUriPattern model, string channel, string width,
            string height)
        {
            Model = model;
            _ip = ipAddress;
            _channel = channel;
            _width = width;
            _height = height;
            _creds = creds;
            var ip = ipAddress;
            SetText();
        }

        public void SetInfo(string channel, string width, string height)
        {
            _channel = channel;
            _width = width;
            _height = height;
            SetText();
        }

        public void SetIpAddress(string ip)
        {
            _ip = ip;
            SetText();
        }

        public void SetCreds(Credentials creds)
        {
            _creds = creds;
            SetText();
        }

        /// <summary>
        /// Every setter ends here. For example, after SetIpAddress the pattern is rendered again
        /// with the new IP and the unchanged channel, user, password, width and height. If ToUri
        /// throws, the error is logged with the IP and user name and Text falls back to the bare
        /// IP, so the entry still shows something.
        /// </summary>
        private void SetText()
        {
            try
            {
                var uri = Model.ToUri(_ip, _channel, _creds.UserName, _creds.Password, _width, _height);
                Text = uri;
            }
            catch (Exception e)
            {
                e.Log(_ip + " user: " + _creds?.UserName);
                Text = _ip;
            }
        }
    }
}
