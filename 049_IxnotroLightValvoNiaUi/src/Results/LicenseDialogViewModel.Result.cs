using System;
using System.Reactive;
using System.Reactive.Linq;
using ValvoNia.Interfaces.Types;

namespace Ixnotro.Light.ValvoNia.Ui.Results
{
    public class LicenseDialogViewModel
    {
        /// <summary>
        /// What the user asked for in the licence dialog: close it, sign the account out (with its
        /// email), activate with a name and password, or check the email's confirmation again.
        /// </summary>
        public abstract class Result
        {
            public abstract T Match<T>(
                Func<Unit, T> cancel,
                Func<string, T> logout,
                Func<ActivateModel, T> activate,
                Func<string, T> validate);

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                // Skip results are filtered out, so subscribers only see the user's requests.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithCancel(Unit cancel) => new CancelResult(cancel);
            public static Result ReturnWithLogout(string logout) => new LogoutResult(logout);
            public static Result ReturnWithActivate(ActivateModel activate) => new ActivateResult(activate);
            public static Result ReturnWithValidate(string validate) => new ValidateResult(validate);

            public class SkipResult : Result
            {
                public override T Match<T>(Func<Unit, T> cancel, Func<string, T> logout, Func<ActivateModel, T> activate, Func<string, T> validate)
                {
                    return default(T);
                }
            }

            public class CancelResult : Result
            {
                private readonly Unit _cancel;

                public CancelResult(Unit cancel)
                {
                    _cancel = cancel;
                }

                public override T Match<T>(Func<Unit, T> cancel, Func<string, T> logout, Func<ActivateModel, T> activate, Func<string, T> validate)
                {
                    return cancel(_cancel);
                }
            }

            public class LogoutResult : Result
            {
                private readonly string _logout;

                public LogoutResult(string logout)
                {
                    _logout = logout;
                }

                public override T Match<T>(Func<Unit, T> cancel, Func<string, T> logout, Func<ActivateModel, T> activate, Func<string, T> validate)
                {
                    return logout(_logout);
                }
            }

            public class ActivateResult : Result
            {
                private readonly ActivateModel _activate;

                public ActivateResult(ActivateModel activate)
                {
                    _activate = activate;
                }

                public override T Match<T>(Func<Unit, T> cancel, Func<string, T> logout, Func<ActivateModel, T> activate, Func<string, T> validate)
                {
                    return activate(_activate);
                }
            }

            public class ValidateResult : Result
            {
                private readonly string _validate;

                public ValidateResult(string validate)
                {
                    _validate = validate;
                }

                public override T Match<T>(Func<Unit, T> cancel, Func<string, T> logout, Func<ActivateModel, T> activate, Func<string, T> validate)
                {
                    return validate(_validate);
                }
            }
        }
    }
}
