using System;
using System.Reactive.Linq;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;

namespace Ixnotro.Common.Ui.Results
{
    /// <summary>
    /// What the thumbnail strip asks for: play a file, a file was marked or unmarked, delete
    /// files, show a file in its folder.
    /// </summary>
    public class HorizontalListViewModel
    {
        public abstract class Result
        {
            public abstract T Match<T>(
                Func<ArchiveFileDescriptor, T> select,
                Func<ArchiveFileDescriptor, T> mark,
                Func<ArchiveFileDescriptor[], T> delete,
                Func<ArchiveFileInfo, T> showInFolder);

            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => it is not SkipResult);
            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithSelect(ArchiveFileDescriptor select) => new SelectResult(select);
            public static Result ReturnWithMark(ArchiveFileDescriptor mark) => new MarkResult(mark);
            public static Result ReturnWithDelete(ArchiveFileDescriptor[] delete) => new DeleteResult(delete);
            public static Result ReturnWithShowInFolder(ArchiveFileInfo showInFolder) => new ShowInFolderResult(showInFolder);

            public class SkipResult : Result
            {
                public override T Match<T>(Func<ArchiveFileDescriptor, T> select, Func<ArchiveFileDescriptor, T> mark,
                    Func<ArchiveFileDescriptor[], T> delete, Func<ArchiveFileInfo, T> showInFolder) =>
                    default!;
            }

            public class SelectResult : Result
            {
                private readonly ArchiveFileDescriptor _select;
                public SelectResult(ArchiveFileDescriptor select) => _select = select;
                public override T Match<T>(Func<ArchiveFileDescriptor, T> select, Func<ArchiveFileDescriptor, T> mark,
                    Func<ArchiveFileDescriptor[], T> delete, Func<ArchiveFileInfo, T> showInFolder) =>
                    select(_select);
            }

            public class MarkResult : Result
            {
                private readonly ArchiveFileDescriptor _mark;
                public MarkResult(ArchiveFileDescriptor mark) => _mark = mark;
                public override T Match<T>(Func<ArchiveFileDescriptor, T> select, Func<ArchiveFileDescriptor, T> mark,
                    Func<ArchiveFileDescriptor[], T> delete, Func<ArchiveFileInfo, T> showInFolder) =>
                    mark(_mark);
            }

            public class DeleteResult : Result
            {
                private readonly ArchiveFileDescriptor[] _delete;
                public DeleteResult(ArchiveFileDescriptor[] delete) => _delete = delete;
                public override T Match<T>(Func<ArchiveFileDescriptor, T> select, Func<ArchiveFileDescriptor, T> mark,
                    Func<ArchiveFileDescriptor[], T> delete, Func<ArchiveFileInfo, T> showInFolder) =>
                    delete(_delete);
            }

            public class ShowInFolderResult : Result
            {
                private readonly ArchiveFileInfo _showInFolder;
                public ShowInFolderResult(ArchiveFileInfo showInFolder) => _showInFolder = showInFolder;
                public override T Match<T>(Func<ArchiveFileDescriptor, T> select, Func<ArchiveFileDescriptor, T> mark,
                    Func<ArchiveFileDescriptor[], T> delete, Func<ArchiveFileInfo, T> showInFolder) =>
                    showInFolder(_showInFolder);
            }
        }
    }
}
