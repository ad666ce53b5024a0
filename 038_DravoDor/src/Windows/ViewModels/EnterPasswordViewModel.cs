using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.Windows.ViewModels
{
    /// <summary>
    /// Password entry of the start-up dialog. The service sends the UI password as the CRC-32 the
    /// cloud computes of it (see StringEx.GetPhpCRC); an entry is right when its CRC-32 matches.
    /// </summary>
    public class EnterPasswordViewModel : DependencyObject
    {
        public static readonly DependencyProperty PasswordProperty = PropDpEx.Register("Password");
        public static readonly DependencyProperty WrongPasswordProperty = PropDpEx.Register<bool>("WrongPassword", false);

        public string Password
        {
            get => (string) GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        /// <summary>
        /// Set after an entry that does not match, cleared by the next right one.
        /// </summary>
        public bool WrongPassword
        {
            get => (bool) GetValue(WrongPasswordProperty);
            set => SetValue(WrongPasswordProperty, value);
        }

        public IObservableCommand<object> EnterCommand { get; }

        public EnterPasswordViewModel()
        {
            EnterCommand = new SubjectCommand<object>();
        }

        /// <summary>
        /// Emits once for every entry whose CRC-32 equals referenceCrc; a wrong entry only sets
        /// WrongPassword and clears the field.
        /// </summary>
        public IObservable<Unit> Start(uint referenceCrc)
        {
            return EnterCommand
                .Select(_ => (Password ?? "").GetPhpCRC() == referenceCrc, e => LoggerEx.Log(e))
                .DoSafe(right =>
                {
                    WrongPassword = !right;
                    if (!right)
                        Password = "";
                }, e => LoggerEx.Log(e))
                .Where(right => right)
                .Select(_ => Unit.Default);
        }
    }
}
