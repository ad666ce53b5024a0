/*
 * Models the outcome a channel worker can publish as a closed set of Result cases handled through
 * Match, which calls the function for the case's payload. Three cases exist: skip, request preset
 * carrying Unit, and wrong preset carrying a response model. Merge combines several result streams
 * and drops skip results, so subscribers see only meaningful outcomes.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Communication.Core.Models;

namespace Ixnotro.Communication.Rest.Results
{
    public class ChannelWorkerResult
    {
        public abstract class Result
        {
            /// <summary>
            /// Example: on a WrongPresetResult, Match(u =&gt; 1, m =&gt; 2) returns 2 without
            /// calling the first function.
            /// </summary>
            public abstract T Match<T>(Func<System.Reactive.Unit, T> requestPreset, Func<MessageResponseModel, T> wrongPreset);

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }
            
            public static Result SkipReturn()
            {
                return new SkipResult();
            }

            public static Result ReturnWithRequestPreset(System.Reactive.Unit requestPreset)
            {
                return new RequestPresetResult(requestPreset);
            }

            /// <summary>
            /// The model may be null; CommonWorker passes null after an OK init profile reply, so
            /// wrongPreset handlers must accept it.
            /// </summary>
            public static Result ReturnWithWrongPreset(MessageResponseModel wrongPreset)
            {
                return new WrongPresetResult(wrongPreset);
            }

            public class SkipResult : Result
            {
                /// <summary>
                /// Calls neither function and returns default(T), for example null for reference
                /// types or 0 for int.
                /// </summary>
                public override T Match<T>(Func<System.Reactive.Unit, T> requestPreset, Func<MessageResponseModel, T> wrongPreset)
                {
                    return default(T);
                }
            }

            public class RequestPresetResult : Result
            {
                private readonly System.Reactive.Unit _requestPreset;

                public RequestPresetResult(System.Reactive.Unit requestPreset)
                {
                    _requestPreset = requestPreset;
                }

                public override T Match<T>(Func<System.Reactive.Unit, T> requestPreset, Func<MessageResponseModel, T> wrongPreset)
                {
                    return requestPreset(_requestPreset);
                }
            }

            public class WrongPresetResult : Result
            {
                private readonly MessageResponseModel _wrongPreset;

                public WrongPresetResult(MessageResponseModel wrongPreset)
                {
                    _wrongPreset = wrongPreset;
                }

                public override T Match<T>(Func<System.Reactive.Unit, T> requestPreset, Func<MessageResponseModel, T> wrongPreset)
                {
                    return wrongPreset(_wrongPreset);
                }
            }
        }
    }
}
