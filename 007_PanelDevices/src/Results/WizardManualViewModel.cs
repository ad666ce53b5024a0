/*
 * Result type for the manual wizard step, with one real case that carries a uri string to check,
 * plus skip. Merge joins the sources and drops skips, and Match passes the string to the checkUri
 * handler.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace PanelDevices.Results
{
    internal class WizardManualViewModel
    {

        public abstract class Result
        {
            /// <summary>
            /// The handler receives the stored string without any check, including null or empty
            /// values.
            /// </summary>
            public abstract T Match<T>(Func<string, T> checkUri);


            /// <summary>
            /// SkipResult values are filtered out, so only CheckUriResult values reach subscribers.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)=>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));
            

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithCheckUri(string checkUri) =>
                new CheckUriResult(checkUri);


            public class SkipResult : Result
            {
                public override T Match<T>(Func<string, T> checkUri) =>
                    default;
            }

            public class CheckUriResult : Result
            {
                private readonly string _checkUri;

                public CheckUriResult(string checkUri)=>
                    _checkUri = checkUri;

                public override T Match<T>(Func<string, T> checkUri) =>
                    checkUri(_checkUri);
            }
        }
    }

}
