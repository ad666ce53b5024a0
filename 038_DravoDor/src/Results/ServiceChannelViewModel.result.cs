/*
 * Defines ServiceChannelViewModel.Result, a fixed set of outcomes built as a class hierarchy: an
 * abstract Result, one nested subclass per outcome, static factories that build them, and a Match
 * method that takes one handler per outcome. Each non-skip case keeps its payload in a readonly
 * field set by its constructor. In Match, each of these cases calls only the handler for its own
 * kind and passes that payload. Producers build results through the ReturnWith factories and
 * combine their streams with Merge, which drops every SkipResult. Consumers then read each result
 * by calling Match.
 */
using System;
using System.Reactive.Linq;
using UtilsCommon;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.PanelServiceChannels.Models;

namespace DravoDor.Results
{
    public class ServiceChannelViewModel
    {
        /// <summary>
        /// The nested subclasses are the cases. The protected constructor stops Result itself from
        /// being created with new, so instances come from the ReturnWith factories, SkipReturn or
        /// the public nested case classes.
        /// </summary>
        public abstract class Result
        {
            /// <summary>
            /// Match works as an exhaustive switch: because it is abstract, each case has to
            /// override it. Adding an outcome means adding a handler parameter here and in every
            /// override, and the compiler flags each place that is not updated. With string
            /// handlers, ReturnWithDelete(id).Match(d =&gt; "del", ...) returns "del" and never
            /// touches the other six. Only the handler the case calls must be non-null; invoking a
            /// null one throws NullReferenceException.
            /// </summary>
            public abstract T Match<T>(
                Func<Id<ICoreChannelConfigModel>, T> delete,
                Func<Id<ICoreChannelConfigModel>, T> addToView,
                Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                Func<SettingsModel, T> showSettings,
                Func<ChanIdValueRecord<bool>, T> highlighted,
                Func<Credentials, T> setCredentials,
                Func<ChanIdValueRecord<Guid>, T> showStatistics);

            /// <summary>
            /// Observable.Merge forwards items from all sources as they arrive, interleaved. It
            /// completes once every source has completed, fails on the first source error, and
            /// completes at once if given no sources. The Where type test then removes SkipResult
            /// items, so subscribers never see the skip case. Any other item, null included, passes
            /// through.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                return Observable
                    .Merge(param)
                    .Where(it => it is not SkipResult);
            }

            /// <summary>
            /// Lets a source emit a value when it has nothing to report, which Merge then filters
            /// out. Each call creates a new instance, so test for it by type, as Merge does, not by
            /// reference.
            /// </summary>
            public static Result SkipReturn()
            {
                return new SkipResult();
            }

            public static Result ReturnWithDelete(Id<ICoreChannelConfigModel> delete)
            {
                return new DeleteResult(delete);
            }

            public static Result ReturnWithAddToView(Id<ICoreChannelConfigModel> addToView)
            {
                return new AddToViewResult(addToView);
            }

            public static Result ReturnWithRemoveFromView(Id<ICoreChannelConfigModel> removeFromView)
            {
                return new RemoveFromViewResult(removeFromView);
            }

            public static Result ReturnWithShowSettings(SettingsModel showSettings)
            {
                return new ShowSettingsResult(showSettings);
            }

            public static Result ReturnWithHighlighted(ChanIdValueRecord<bool> highlighted)
            {
                return new HighlightedResult(highlighted);
            }

            public static Result ReturnWithSetCredentials(Credentials setCredentials)
            {
                return new SetCredentialsResult(setCredentials);
            }

            public static Result ReturnWithShowStatistics(ChanIdValueRecord<Guid> showStatistics)
            {
                return new ShowStatisticsResult(showStatistics);
            }
            
            protected Result() { }

            /// <summary>
            /// Calls no handler. Match returns default(T): null for a reference T, 0 for int, false
            /// for bool. A caller that uses Match on it directly gets that value, which cannot be
            /// told apart from a handler that returned the same thing.
            /// </summary>
            public class SkipResult : Result
            {
                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<Credentials, T> setCredentials, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return default;
                }
            }

            /// <summary>
            /// DeleteResult, AddToViewResult and RemoveFromViewResult all carry an
            /// Id&lt;ICoreChannelConfigModel&gt;, and only the case class tells them apart.
            /// Handlers bind by position, so swapping the first three lambdas still compiles but
            /// sends a delete to addToView. Named arguments avoid this.
            /// </summary>
            public class DeleteResult : Result
            {
                private readonly Id<ICoreChannelConfigModel> _delete;

                public DeleteResult(Id<ICoreChannelConfigModel> delete)
                {
                    _delete = delete;
                }

                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<Credentials, T> setCredentials, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return delete(_delete);
                }
            }
            
            public class AddToViewResult : Result
            {
                private readonly Id<ICoreChannelConfigModel> _addToView;

                public AddToViewResult(Id<ICoreChannelConfigModel> addToView)
                {
                    _addToView = addToView;
                }

                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<Credentials, T> setCredentials, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return addToView(_addToView);
                }
            }
            
            public class RemoveFromViewResult : Result
            {
                private readonly Id<ICoreChannelConfigModel> _removeFromView;

                public RemoveFromViewResult(Id<ICoreChannelConfigModel> removeFromView)
                {
                    _removeFromView = removeFromView;
                }

                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<Credentials, T> setCredentials, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return removeFromView(_removeFromView);
                }
            }
            
            public class ShowSettingsResult : Result
            {
                private readonly SettingsModel _showSettings;

                public ShowSettingsResult(SettingsModel showSettings)
                {
                    _showSettings = showSettings;
                }

                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<Credentials, T> setCredentials, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return showSettings(_showSettings);
                }
            }            
            
            /// <summary>
            /// HighlightedResult and ShowStatisticsResult carry ChanIdValueRecord with bool and
            /// Guid values, so their handlers cannot be swapped by mistake the way the three Id
            /// handlers can.
            /// </summary>
            public class HighlightedResult : Result
            {
                private readonly ChanIdValueRecord<bool> _highlighted;

                public HighlightedResult(ChanIdValueRecord<bool> highlighted)
                {
                    _highlighted = highlighted;
                }
                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<Credentials, T> setCredentials, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return highlighted(_highlighted);
                }
            }     
            
            /// <summary>
            /// SetCredentialsResult is the only case with a Credentials payload. Its handler is the
            /// sixth Match parameter, just before showStatistics.
            /// </summary>
            public class SetCredentialsResult : Result
            {
                private readonly Credentials _setCredentials;

                public SetCredentialsResult(Credentials setCredentials)
                {
                    _setCredentials = setCredentials;
                }
                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<Credentials, T> setCredentials, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return setCredentials(_setCredentials);
                }
            }   
            
            public class ShowStatisticsResult : Result
            {
                private readonly ChanIdValueRecord<Guid> _showStatistics;

                public ShowStatisticsResult(ChanIdValueRecord<Guid> showStatistics)
                {
                    _showStatistics = showStatistics;
                }
                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<Credentials, T> setCredentials, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return showStatistics(_showStatistics);
                }
            }
        }
    }
}
