using System;
using System.Reactive.Linq;
using Ixnotro.Common.Ui.Control.ArchivePlayer.Models;

namespace VideoArchive.Results
{
    internal class PlayBackPanelViewModel
    {
        /// <summary>
        /// The player found the real length of a file, or the user picked a moment of it.
        /// </summary>
        public abstract class Result
        {
            public abstract T Match<T>(Func<MediaDurationModel, T> update, Func<DateTime, T> onSelect);

            /// <summary>
            /// Skips are dropped here, so subscribers only see real outcomes.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithUpdate(MediaDurationModel update) =>
                new UpdateResult(update);

            public static Result ReturnWithOnSelect(DateTime onSelect) =>
                new OnSelectResult(onSelect);

            public class SkipResult : Result
            {
                public override T Match<T>(Func<MediaDurationModel, T> update, Func<DateTime, T> onSelect) =>
                    default;
            }

            public class UpdateResult : Result
            {
                private readonly MediaDurationModel _update;

                public UpdateResult(MediaDurationModel update) =>
                    _update = update;

                public override T Match<T>(Func<MediaDurationModel, T> update, Func<DateTime, T> onSelect) =>
                    update(_update);
            }

            public class OnSelectResult : Result
            {
                private readonly DateTime _onSelect;

                public OnSelectResult(DateTime onSelect) =>
                    _onSelect = onSelect;

                public override T Match<T>(Func<MediaDurationModel, T> update, Func<DateTime, T> onSelect) =>
                    onSelect(_onSelect);
            }
        }
    }
}
