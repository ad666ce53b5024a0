using System;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
// ReSharper disable ClassNeverInstantiated.Global
// ReSharper disable UnusedType.Global

namespace Ixnotro.StateInfo.Results
{
    public class StateInfoViewModel
    {
        public StateInfoViewModel() { }
        public abstract class Result
        {
            protected Result() { }

            public class SkipResult : Result
            {
                public override T Match<T>(Func<InfoSettingsRequest, T> openSettings)
                {
                    return default(T);
                }
            }

            public class OpenSettingsResult : Result
            {
                readonly InfoSettingsRequest _openSettings;

                public OpenSettingsResult(InfoSettingsRequest openSettings) { _openSettings = openSettings; }

                public override T Match<T>(Func<InfoSettingsRequest, T> openSettings) => openSettings(_openSettings);
            }

            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable.Merge(param).Where(it => !(it is SkipResult));

            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithOpenSettings(InfoSettingsRequest openSettings) => new OpenSettingsResult(openSettings);

            public abstract T Match<T>(Func<InfoSettingsRequest, T> openSettings);
        }
    }
}
