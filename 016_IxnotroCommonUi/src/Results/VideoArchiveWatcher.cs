using System;
using System.Reactive.Linq;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;

namespace Ixnotro.Common.Ui.Results
{
    /// <summary>
    /// What an archive folder watcher reports: the first listing, then files added, removed (by
    /// path) or changed. Read through Match like the other result holders.
    /// </summary>
    public class VideoArchiveWatcher
    {
        public abstract class Result
        {
            public abstract T Match<T>(
                Func<ArchiveFileDescriptor[], T> initial,
                Func<ArchiveFileDescriptor, T> added,
                Func<string, T> removed,
                Func<ArchiveFileDescriptor, T> changed);

            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => it is not SkipResult);
            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithInitial(ArchiveFileDescriptor[] initial) => new InitialResult(initial);
            public static Result ReturnWithAdded(ArchiveFileDescriptor added) => new AddedResult(added);
            public static Result ReturnWithRemoved(string removed) => new RemovedResult(removed);
            public static Result ReturnWithChanged(ArchiveFileDescriptor changed) => new ChangedResult(changed);

            public class SkipResult : Result
            {
                public override T Match<T>(
                    Func<ArchiveFileDescriptor[], T> initial,
                    Func<ArchiveFileDescriptor, T> added,
                    Func<string, T> removed,
                    Func<ArchiveFileDescriptor, T> changed) =>
                    default!;
            }

            public class InitialResult : Result
            {
                private readonly ArchiveFileDescriptor[] _initial;

                public InitialResult(ArchiveFileDescriptor[] initial) => _initial = initial;

                public override T Match<T>(
                    Func<ArchiveFileDescriptor[], T> initial,
                    Func<ArchiveFileDescriptor, T> added,
                    Func<string, T> removed,
                    Func<ArchiveFileDescriptor, T> changed) =>
                    initial(_initial);
            }

            public class AddedResult : Result
            {
                private readonly ArchiveFileDescriptor _added;

                public AddedResult(ArchiveFileDescriptor added) => _added = added;

                public override T Match<T>(
                    Func<ArchiveFileDescriptor[], T> initial,
                    Func<ArchiveFileDescriptor, T> added,
                    Func<string, T> removed,
                    Func<ArchiveFileDescriptor, T> changed) =>
                    added(_added);
            }

            public class RemovedResult : Result
            {
                private readonly string _removed;

                public RemovedResult(string removed) => _removed = removed;

                public override T Match<T>(
                    Func<ArchiveFileDescriptor[], T> initial,
                    Func<ArchiveFileDescriptor, T> added,
                    Func<string, T> removed,
                    Func<ArchiveFileDescriptor, T> changed) =>
                    removed(_removed);
            }

            public class ChangedResult : Result
            {
                private readonly ArchiveFileDescriptor _changed;

                public ChangedResult(ArchiveFileDescriptor changed) => _changed = changed;

                public override T Match<T>(
                    Func<ArchiveFileDescriptor[], T> initial,
                    Func<ArchiveFileDescriptor, T> added,
                    Func<string, T> removed,
                    Func<ArchiveFileDescriptor, T> changed) =>
                    changed(_changed);
            }
        }
    }
}
