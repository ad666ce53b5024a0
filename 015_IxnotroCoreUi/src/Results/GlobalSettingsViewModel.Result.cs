/*
 * Result type for the global settings view model, either a skip or a variant carrying a
 * GlobalConfigIpc, unpacked by Match; Merge joins result streams and removes skips.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Common.Types;

namespace Ixnotro.Core.Ui.Results
{
    public class GlobalSettingsViewModel
    {
        public abstract class Result
        {
            public abstract T Match<T>(Func<GlobalConfigIpc, T> conf);

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                
                // Removing SkipResult here means updates that only change state never reach
                // subscribers of the merged stream.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static Result SkipReturn()
            {
                return new SkipResult();
            }

            public static Result ReturnWithConf(GlobalConfigIpc conf)
            {
                return new ConfResult(conf);
            }
            
            public class SkipResult : Result
            {
                public override T Match<T>(Func<GlobalConfigIpc,T> conf)
                {
                    // Returns default(T) without calling conf, so matching a skip gives null for
                    // reference types.
                    return default(T);
                }
            }

            public class ConfResult : Result
            {
                private readonly GlobalConfigIpc _conf;

                public ConfResult(GlobalConfigIpc conf)
                {
                    _conf = conf;
                }

                public override T Match<T>(Func<GlobalConfigIpc, T> conf)
                {
                    // Passes the stored configuration to the caller's function and returns what it
                    // returns.
                    return conf(_conf);
                }
            }
        }
    }
}
