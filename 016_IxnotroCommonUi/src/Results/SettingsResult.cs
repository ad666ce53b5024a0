/*
 * Models settings outcomes as a closed set of result variants, each carrying one payload: cancel,
 * storage paths, player type, layout type or configuration. Consumers branch on a result by
 * calling Match with one handler per variant, and each subclass invokes only the handler for its
 * own case. Producers build results through the static ReturnWith factories. Merge combines
 * several result streams into one and drops the SkipResult placeholder, so a source can emit a
 * skip to mean no outcome without it reaching subscribers. StoragePathes bundles the snapshot and
 * recording paths for the path variant.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Types;
using Ixnotro.Resources.Defines;

namespace Ixnotro.Common.Ui.Results
{
    /// <summary>
    /// Immutable pair of paths fixed in the constructor; neither value is checked, so either may be
    /// null.
    /// </summary>
    public class StoragePathes {
        public StoragePathes(string snapPath, string recPath) {
            SnapPath = snapPath;
            RecPath = recPath;
        }

        public string SnapPath { get; }
        public string RecPath { get; }
    }
    
    public class SettingsResult
    {
        public abstract class Result
        {
            /// <summary>
            /// Each variant calls exactly one of these handlers with its stored payload and returns
            /// that handler's result; callers must pass all five even though only one runs. For
            /// example, a PlayerTypeResult returns playerType(storedValue) and ignores the other
            /// four delegates, while SkipResult calls none.
            /// </summary>
            public abstract T Match<T>(
                Func<Unit, T> cancel,
                Func<StoragePathes, T> setPathes,
                Func<PlayerType, T> playerType,
                Func<VideoLayoutsTypes, T> layoutType,
                Func<GlobalConfigIpc, T> conf);

            /// <summary>
            /// Subscribes to all given streams at once through Observable.Merge and filters out
            /// SkipResult instances, so subscribers never see a skip. Values arrive in emission
            /// order across all sources, and with no arguments the merged stream completes without
            /// producing values.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => it is not SkipResult);
            /// <summary>
            /// Placeholder meaning no outcome; Merge removes it, so a branch that should produce
            /// nothing can emit this value.
            /// </summary>
            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithCancel(Unit cancel) => new CancelResult(cancel);
            public static Result ReturnWithSetPathes(StoragePathes setPathes) => new SetPathesResult(setPathes);
            public static Result ReturnWithPlayerType(PlayerType playerType) => new PlayerTypeResult(playerType);
            public static Result ReturnWithLayoutType(VideoLayoutsTypes layoutType) => new LayoutTypeResult(layoutType);
            public static Result ReturnWithConf(GlobalConfigIpc conf) => new ConfResult(conf);

            /// <summary>
            /// Invokes no handler and returns default(T), such as null for a reference type or 0
            /// for int, so matching a skip directly yields an empty value instead of a handler
            /// result.
            /// </summary>
            public class SkipResult : Result
            {
                public override T Match<T>(
                    Func<Unit, T> cancel,
                    Func<StoragePathes, T> setPathes,
                    Func<PlayerType, T> playerType,
                    Func<VideoLayoutsTypes, T> layoutType,
                    Func<GlobalConfigIpc, T> conf) =>
                    default!;
            }

            /// <summary>
            /// The Unit payload carries no information; the variant type alone signals
            /// cancellation.
            /// </summary>
            public class CancelResult : Result
            {
                private readonly Unit _cancel;

                public CancelResult(Unit cancel)
                {
                    _cancel = cancel;
                }

                public override T Match<T>(
                    Func<Unit, T> cancel,
                    Func<StoragePathes, T> setPathes,
                    Func<PlayerType, T> playerType,
                    Func<VideoLayoutsTypes, T> layoutType,
                    Func<GlobalConfigIpc, T> conf) =>
                    cancel(_cancel);
            }

            public class SetPathesResult : Result
            {
                private readonly StoragePathes _setPathes;

                public SetPathesResult(StoragePathes setPathes)
                {
                    _setPathes = setPathes;
                }

                /// <summary>
                /// Passes the stored StoragePathes reference, not a copy, to the setPathes handler.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> cancel,
                    Func<StoragePathes, T> setPathes,
                    Func<PlayerType, T> playerType,
                    Func<VideoLayoutsTypes, T> layoutType,
                    Func<GlobalConfigIpc, T> conf) =>
                    setPathes(_setPathes);
            }

            public class PlayerTypeResult : Result
            {
                private readonly PlayerType _playerType;

                public PlayerTypeResult(PlayerType playerType)
                {
                    _playerType = playerType;
                }

                public override T Match<T>(
                    Func<Unit, T> cancel,
                    Func<StoragePathes, T> setPathes,
                    Func<PlayerType, T> playerType,
                    Func<VideoLayoutsTypes, T> layoutType,
                    Func<GlobalConfigIpc, T> conf) =>
                    playerType(_playerType);
            }
            
            public class LayoutTypeResult : Result
            {
                private readonly VideoLayoutsTypes _layoutType;

                public LayoutTypeResult(VideoLayoutsTypes layoutType)
                {
                    _layoutType = layoutType;
                }

                public override T Match<T>(
                    Func<Unit, T> cancel,
                    Func<StoragePathes, T> setPathes,
                    Func<PlayerType, T> playerType,
                    Func<VideoLayoutsTypes, T> layoutType,
                    Func<GlobalConfigIpc, T> conf) =>
                    layoutType(_layoutType);
            }

            public class ConfResult : Result
            {
                private readonly GlobalConfigIpc _conf;

                public ConfResult(GlobalConfigIpc conf)
                {
                    _conf = conf;
                }

                public override T Match<T>(
                    Func<Unit, T> cancel,
                    Func<StoragePathes, T> setPathes,
                    Func<PlayerType, T> playerType,
                    Func<VideoLayoutsTypes, T> layoutType,
                    Func<GlobalConfigIpc, T> conf) =>
                    conf(_conf);
            }
        }

        private void Match(
            Unit cancel,
            StoragePathes setPathes,
            PlayerType playerType,
            VideoLayoutsTypes layoutType,
            GlobalConfigIpc conf) { }
    }
}
