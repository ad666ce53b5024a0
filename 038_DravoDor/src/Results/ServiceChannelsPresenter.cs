/*
 * Defines the result a service channels presenter reports. It is a closed set of cases (delete,
 * add to view, remove from view, show settings, highlighted and show statistics) plus a skip case,
 * each a nested subclass of Result holding one payload. Match takes one handler per case, and each
 * subclass calls only the handler for its own case. The static ReturnWith factories build the
 * cases, and Merge combines result streams while dropping skips.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;

using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Resources;
using DravoDor.PanelServiceChannels;
using DravoDor.PanelServiceChannels.Models;

using UtilsCommon;
using UtilsDisposables;
using System.Reactive;
using System.Reactive.Linq;

// ReSharper disable once CheckNamespace
namespace DravoDor.Results
{
    public class ServiceChannelsPresenter
    {
        public abstract class Result
        {
            #region MatchMethods

            /// <summary>
            /// The handlers are positional and several share a type: delete and highlighted both
            /// take ChanIdValueRecord&lt;bool&gt;, while addToView and removeFromView both take
            /// Id&lt;ICoreChannelConfigModel&gt;. Swapping two of these at a call site still
            /// compiles but sends the case to the wrong handler, so keep the argument order
            /// matching this signature.
            /// </summary>
            public abstract T Match<T>(Func<ChanIdValueRecord<bool>, T> delete,
                Func<Id<ICoreChannelConfigModel>, T> addToView,
                Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                Func<SettingsModel, T> showSettings,
                Func<ChanIdValueRecord<bool>, T> highlighted,
                Func<ChanIdValueRecord<Guid>, T> showStatistics);

            #endregion

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                // Merging a stream that emits Skip then Delete with one that emits AddToView
                // yields Delete and AddToView in arrival order. The result completes once all
                // inputs complete and errors as soon as one input errors.
                return Observable.Merge(param)
                    .Where(it => it is not SkipResult);
            }

            public static Result SkipReturn()
            {
                // Lets a producer emit a placeholder when nothing should be reported; it
                // disappears only if the stream goes through Merge.
                return new SkipResult();
            }

            public static Result ReturnWithDelete(ChanIdValueRecord<bool> delete)
            {
                // Each ReturnWith factory stores its argument as given in the matching subclass.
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

            #region Result types

            public class SkipResult : Result
            {
                public override T Match<T>(Func<ChanIdValueRecord<bool>, T> delete,
                    Func<Id<ICoreChannelConfigModel>, T> addToView,
                    Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                    Func<SettingsModel, T> showSettings,
                    Func<ChanIdValueRecord<bool>, T> highlighted,
                    Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    // No handler runs and default(T) is returned. Because that is null or zero, a
                    // caller cannot tell a skip from a handler that returned the same value.
                    return default;
                }
            }

            public class DeleteResult : Result
            {
                /// <summary>
                /// Each case keeps its payload in its own readonly field, fixed at construction.
                /// </summary>
                private readonly ChanIdValueRecord<bool> _delete;
                public DeleteResult(ChanIdValueRecord<bool> delete)
                {
                    _delete = delete;
                }

                public override T Match<T>(Func<ChanIdValueRecord<bool>, T> delete,
                    Func<Id<ICoreChannelConfigModel>, T> addToView,
                    Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                    Func<SettingsModel, T> showSettings,
                    Func<ChanIdValueRecord<bool>, T> highlighted,
                    Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    // Only delete is invoked; the other five handlers are accepted but never
                    // called.
                    return delete.Invoke(_delete);
                }
            }

            public class AddToViewResult : Result
            {
                private readonly Id<ICoreChannelConfigModel> _addToView;
                public AddToViewResult(Id<ICoreChannelConfigModel> addToView)
                {
                    _addToView = addToView;
                }

                public override T Match<T>(Func<ChanIdValueRecord<bool>, T> delete,
                    Func<Id<ICoreChannelConfigModel>, T> addToView,
                    Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                    Func<SettingsModel, T> showSettings,
                    Func<ChanIdValueRecord<bool>, T> highlighted,
                    Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    // The case is chosen by subclass, not by payload. This routes to addToView
                    // even though removeFromView has the same parameter type.
                    return addToView.Invoke(_addToView);
                }
            }

            public class RemoveFromViewResult : Result
            {
                private readonly Id<ICoreChannelConfigModel> _removeFromView;
                public RemoveFromViewResult(Id<ICoreChannelConfigModel> removeFromView)
                {
                    _removeFromView = removeFromView;
                }

                public override T Match<T>(Func<ChanIdValueRecord<bool>, T> delete,
                    Func<Id<ICoreChannelConfigModel>, T> addToView,
                    Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                    Func<SettingsModel, T> showSettings,
                    Func<ChanIdValueRecord<bool>, T> highlighted,
                    Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    // Same payload type as AddToViewResult but a different handler.
                    return removeFromView.Invoke(_removeFromView);
                }
            }

            public class ShowSettingsResult : Result
            {
                private readonly SettingsModel _showSettings;
                public ShowSettingsResult(SettingsModel showSettings)
                {
                    _showSettings = showSettings;
                }

                public override T Match<T>(Func<ChanIdValueRecord<bool>, T> delete,
                    Func<Id<ICoreChannelConfigModel>, T> addToView,
                    Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                    Func<SettingsModel, T> showSettings,
                    Func<ChanIdValueRecord<bool>, T> highlighted,
                    Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    // Hands the SettingsModel reference stored at construction to showSettings.
                    return showSettings.Invoke(_showSettings);
                }
            }

            public class HighlightedResult : Result
            {
                private readonly ChanIdValueRecord<bool> _highlighted;
                public HighlightedResult(ChanIdValueRecord<bool> highlighted)
                {
                    _highlighted = highlighted;
                }

                public override T Match<T>(Func<ChanIdValueRecord<bool>, T> delete,
                    Func<Id<ICoreChannelConfigModel>, T> addToView,
                    Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                    Func<SettingsModel, T> showSettings,
                    Func<ChanIdValueRecord<bool>, T> highlighted,
                    Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    // Reaches highlighted, the fifth handler, not delete, even though both accept
                    // ChanIdValueRecord<bool>.
                    return highlighted.Invoke(_highlighted);
                }
            }

            /// <summary>
            /// Passes the channel id and module Guid only to the showStatistics handler.
            /// </summary>
            public class ShowStatisticsResult : Result
            {
                private readonly ChanIdValueRecord<Guid> _showStatistics;
                public ShowStatisticsResult(ChanIdValueRecord<Guid> showStatistics)
                {
                    _showStatistics = showStatistics;
                }

                public override T Match<T>(Func<ChanIdValueRecord<bool>, T> delete,
                    Func<Id<ICoreChannelConfigModel>, T> addToView,
                    Func<Id<ICoreChannelConfigModel>, T> removeFromView,
                    Func<SettingsModel, T> showSettings,
                    Func<ChanIdValueRecord<bool>, T> highlighted,
                    Func<ChanIdValueRecord<Guid>, T> showStatistics)
                {
                    return showStatistics.Invoke(_showStatistics);
                }
            }

            #endregion
        }
    }
}
