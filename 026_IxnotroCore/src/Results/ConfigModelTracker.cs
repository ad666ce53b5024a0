/*
 * Models a result that carries a channel config, a recording config or a skip marker. Factory
 * methods build each case, and Match runs the callback for the case held. Merge combines several
 * result streams into one and drops skips.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Core.Configs;

namespace Ixnotro.Core.Results
{
    class ConfigModelTracker
    {
        public abstract class Result
        {
            /// <summary>
            /// Callers pass one handler per case, and each concrete case calls at most one of them.
            /// </summary>
            public abstract T Match<T>(Func<CoreChannelConfigModel, T> channel, Func<CoreRecordingConfigModel, T> recording);
            
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable.Merge(param)
                    .Where(it => !(it is SkipResult));

            public static Result SkipReturn() => new SkipResult();

            public static Result ReturnWithChannel(CoreChannelConfigModel channel) => new ChannelResult(channel);

            public static Result ReturnWithRecording(CoreRecordingConfigModel recording) => new RecordingResult(recording);
            
            public class SkipResult : Result
            {
                /// <summary>
                /// Calls neither handler and returns default(T): for example null for a reference
                /// type or 0 for int.
                /// </summary>
                public override T Match<T>(Func<CoreChannelConfigModel, T> channel, Func<CoreRecordingConfigModel, T> recording) => default(T);
            }

            public class ChannelResult : Result
            {
                private readonly CoreChannelConfigModel _channel;

                public ChannelResult(CoreChannelConfigModel channel)
                {
                    _channel = channel;
                }
                
                public override T Match<T>(Func<CoreChannelConfigModel, T> channel, Func<CoreRecordingConfigModel, T> recording) => channel(_channel);
            }

            public class RecordingResult : Result
            {
                private readonly CoreRecordingConfigModel _recording;

                public RecordingResult(CoreRecordingConfigModel recording)
                {
                    _recording = recording;
                }

                public override T Match<T>(Func<CoreChannelConfigModel, T> channel, Func<CoreRecordingConfigModel, T> recording) => recording(_recording);
            }
        }
    }
}
