/*
 * Defines ServiceChannelsPanelViewModel.Result, shaped like ServiceChannelViewModel.Result: an
 * abstract base with a protected constructor, nested case classes, ReturnWith factories and a
 * Match method with one handler per case. Its six cases are delete, add to view, remove from view,
 * show settings, highlighted and show statistics; there is no credentials case. Producers emit
 * results built by the factories, and Merge combines their streams and drops each SkipResult.
 * Consumers choose what to do with each result through Match.
 */
using System;
using System.Reactive.Linq;
using UtilsCommon;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.PanelServiceChannels.Models;

namespace DravoDor.Results
{
    public class ServiceChannelsPanelViewModel
    {
        public abstract class Result
        {
            /// <summary>
            /// Handlers bind by position, and the first three share the
            /// Id&lt;ICoreChannelConfigModel&gt; type. Reordering lambdas among them still compiles
            /// but routes a delete to the add-to-view handler, so named arguments are the safer
            /// call form. Each override invokes only its own handler, so the others may be null.
            /// </summary>
            public abstract T Match<T>(
                Func<Id<ICoreChannelConfigModel>, T> delete,
                Func<Id<ICoreChannelConfigModel>, T> addToView,
                Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                Func<SettingsModel, T> showSettings,
                Func<ChanIdValueRecord<bool>, T> highlighted,
                Func<ChanIdValueRecord<Guid>, T> showStatistics);

            /// <summary>
            /// Items from all sources come out interleaved in arrival order. The merged stream
            /// completes after every source completes and errors as soon as one source errors.
            /// Filtering by type means a subscriber's Match never runs for a SkipResult.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                return Observable
                    .Merge(param)
                    .Where(it => it is not SkipResult);
            }

            /// <summary>
            /// Each call allocates a new SkipResult, so detect it by type, as Merge does, rather
            /// than by comparing with an earlier instance.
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

            public static Result ReturnWithShowStatistics(ChanIdValueRecord<Guid> showStatistics)
            {
                return new ShowStatisticsResult(showStatistics);
            }
            
            /// <summary>
            /// Because it is protected, only derived types can call it. Other code gets instances
            /// from the factories above or the public nested classes.
            /// </summary>
            protected Result() { }

            /// <summary>
            /// Calls no handler and returns default(T). With int handlers, Match on it gives 0;
            /// with string handlers it gives null.
            /// </summary>
            public class SkipResult : Result
            {
                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return default;
                }
            }

            public class DeleteResult : Result
            {
                /// <summary>
                /// The field is readonly and set once in the constructor, so a DeleteResult passes
                /// the same id to delete however many times Match is called.
                /// </summary>
                private readonly Id<ICoreChannelConfigModel> _delete;

                public DeleteResult(Id<ICoreChannelConfigModel> delete)
                {
                    _delete = delete;
                }

                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<ChanIdValueRecord<Guid>, T> showStatistics)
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

                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<ChanIdValueRecord<Guid>, T> showStatistics)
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

                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<ChanIdValueRecord<Guid>, T> showStatistics)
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

                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return showSettings(_showSettings);
                }
            }            
            
            /// <summary>
            /// The record is handed to the highlighted handler unchanged. No case here looks at its
            /// bool value, so acting on it is left to that handler.
            /// </summary>
            public class HighlightedResult : Result
            {
                private readonly ChanIdValueRecord<bool> _highlighted;

                public HighlightedResult(ChanIdValueRecord<bool> highlighted)
                {
                    _highlighted = highlighted;
                }
                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return highlighted(_highlighted);
                }
            }      
            
            /// <summary>
            /// Carries the channel id with the Guid of the module whose dialog is asked for.
            /// </summary>
            public class ShowStatisticsResult : Result
            {
                /// <summary>
                /// Passed unchanged to the showStatistics handler each time Match is called.
                /// </summary>
                private readonly ChanIdValueRecord<Guid> _showStatistics;

                public ShowStatisticsResult(ChanIdValueRecord<Guid> showStatistics)
                {
                    _showStatistics = showStatistics;
                }

                public override T Match<T>(Func<Id<ICoreChannelConfigModel>, T> delete, Func<Id<ICoreChannelConfigModel>, T> addToView, Func<Id<ICoreChannelConfigModel>, T> removeFromView, Func<SettingsModel, T> showSettings, Func<ChanIdValueRecord<bool>, T> highlighted, Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return showStatistics(_showStatistics);
                }
            }
        }
    }
}
