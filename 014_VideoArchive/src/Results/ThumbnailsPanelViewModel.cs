using System;
using System.Reactive.Linq;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;

namespace VideoArchive.Results
{
    internal class ThumbnailsPanelViewModel
    {
        /// <summary>
        /// Thumbnail strip requests: show a file in Explorer, play a file, delete files, open the folder.
        /// </summary>
        public abstract class Result
        {
            public abstract T Match<T>(Func<string, T> showInFolder, Func<ArchiveFileDescriptor, T> select, Func<string[], T> delete, Func<string, T> openFolder);

            /// <summary>
            /// Skips are dropped here, so subscribers only see real outcomes.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithShowInFolder(string showInFolder) =>
                new ShowInFolderResult(showInFolder);

            public static Result ReturnWithSelect(ArchiveFileDescriptor select) =>
                new SelectResult(select);

            public static Result ReturnWithDelete(string[] delete) =>
                new DeleteResult(delete);

            public static Result ReturnWithOpenFolder(string openFolder) =>
                new OpenFolderResult(openFolder);

            public class SkipResult : Result
            {
                public override T Match<T>(Func<string, T> showInFolder, Func<ArchiveFileDescriptor, T> select, Func<string[], T> delete, Func<string, T> openFolder) =>
                    default;
            }

            public class ShowInFolderResult : Result
            {
                private readonly string _showInFolder;

                public ShowInFolderResult(string showInFolder) =>
                    _showInFolder = showInFolder;

                public override T Match<T>(Func<string, T> showInFolder, Func<ArchiveFileDescriptor, T> select, Func<string[], T> delete, Func<string, T> openFolder) =>
                    showInFolder(_showInFolder);
            }

            public class SelectResult : Result
            {
                private readonly ArchiveFileDescriptor _select;

                public SelectResult(ArchiveFileDescriptor select) =>
                    _select = select;

                public override T Match<T>(Func<string, T> showInFolder, Func<ArchiveFileDescriptor, T> select, Func<string[], T> delete, Func<string, T> openFolder) =>
                    select(_select);
            }

            public class DeleteResult : Result
            {
                private readonly string[] _delete;

                public DeleteResult(string[] delete) =>
                    _delete = delete;

                public override T Match<T>(Func<string, T> showInFolder, Func<ArchiveFileDescriptor, T> select, Func<string[], T> delete, Func<string, T> openFolder) =>
                    delete(_delete);
            }

            public class OpenFolderResult : Result
            {
                private readonly string _openFolder;

                public OpenFolderResult(string openFolder) =>
                    _openFolder = openFolder;

                public override T Match<T>(Func<string, T> showInFolder, Func<ArchiveFileDescriptor, T> select, Func<string[], T> delete, Func<string, T> openFolder) =>
                    openFolder(_openFolder);
            }
        }
    }
}
