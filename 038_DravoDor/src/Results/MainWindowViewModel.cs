/*
 * Models every outcome of the main window as a closed set of cases, with one more case than the
 * main menu's set: Exit. Static factories build one nested subclass per case, Match dispatches a
 * result to exactly one of eight caller-supplied handlers, and Merge joins several result streams
 * while removing SkipResult items. Subscribers to a merged stream therefore only receive outcomes
 * whose Match calls a handler.
 */
using DravoDor.Configs.PanelVideoChannelsConfig;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Updater;
using DravoDor.Configs;

namespace DravoDor.Results
{
    /// <summary>
    /// Derives from the WPF DependencyObject, which ties an instance to the Dispatcher thread that
    /// created it; the class itself only hosts the nested Result hierarchy.
    /// </summary>
    public class MainWindowViewModel : DependencyObject
    {
        public abstract class Result
        {
            /// <summary>
            /// Rx Merge interleaves items from every source as they arrive and completes only after
            /// all sources complete, and the type test drops each SkipResult, whose Match would
            /// return default(T).
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) => param.Merge().Where(it => !(it is SkipResult));

            /// <summary>
            /// Returns a fresh instance on each call, but filtering is by type, so Merge drops
            /// every instance.
            /// </summary>
            public static Result SkipReturn() => new SkipResult();

            /// <summary>
            /// Counterpart of the main menu's upgrade case: the Update payload is stored as given
            /// and later passed to the update handler.
            /// </summary>
            public static Result ReturnWithUpdate(Updater.Update update) => new UpdateResult(update);

            /// <summary>
            /// Exit exists only in this set, and like the other Unit factories it takes a Unit so
            /// it fits Func&lt;Unit, Result&gt; and can be used directly as a Select selector on a
            /// Unit stream.
            /// </summary>
            public static Result ReturnWithExit(System.Reactive.Unit exit) => new ExitResult(exit);

            public static Result ReturnWithLicense(System.Reactive.Unit license) => new LicenseResult(license);

            public static Result ReturnWithSettings(System.Reactive.Unit settings) => new SettingsResult(settings);

            public static Result ReturnWithSetLayout(VideoLayouts setLayout) => new SetLayoutResult(setLayout);

            public static Result ReturnWithSetCustomLayout(System.Reactive.Unit SetCustomLayout) => new SetCustomLayoutResult(SetCustomLayout);

            public static Result ReturnWithChooseLanguage(System.Reactive.Unit chooseLanguage) => new ChooseLanguageResult(chooseLanguage);

            public static Result ReturnWithShowInfo(System.Reactive.Unit showInfo) => new ShowInfoResult(showInfo);

            /// <summary>
            /// Handlers are taken in this fixed order, update then exit and then the rest as in the
            /// main menu's Match. Each subclass invokes only its own handler and returns its
            /// result, so a new case needs a parameter here, in all nine overrides and at every
            /// call site.
            /// </summary>
            public abstract T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo);

            /// <summary>
            /// Protected, so results are built through the factories or by derived classes.
            /// </summary>
            protected Result()
            {
            }

            public class SkipResult : Result
            {
                /// <summary>
                /// Ignores all eight handlers and returns default(T), for example null for a
                /// reference T or false for bool, and Merge removes this case so no subscriber sees
                /// that value.
                /// </summary>
                public override T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => default;
            }

            public class UpdateResult : Result
            {
                /// <summary>
                /// Payload for the update handler, set once in the constructor.
                /// </summary>
                private readonly Updater.Update _update;

                public UpdateResult(Updater.Update update)
                {
                    _update = update;
                }

                public override T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => update(_update);
            }

            public class ExitResult : Result
            {
                private readonly System.Reactive.Unit _exit;

                public ExitResult(System.Reactive.Unit exit)
                {
                    _exit = exit;
                }

                /// <summary>
                /// Dispatches to the second handler, exit, with the stored Unit.
                /// </summary>
                public override T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => exit(_exit);
            }

            public class LicenseResult : Result
            {
                private readonly System.Reactive.Unit _license;

                public LicenseResult(System.Reactive.Unit license)
                {
                    _license = license;
                }

                public override T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => license(_license);
            }

            public class SettingsResult : Result
            {
                private readonly System.Reactive.Unit _settings;

                public SettingsResult(System.Reactive.Unit settings)
                {
                    _settings = settings;
                }

                public override T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => settings(_settings);
            }

            public class SetLayoutResult : Result
            {
                /// <summary>
                /// The preset chosen for the video grid, handed to setLayout, which is the only
                /// handler typed on VideoLayouts.
                /// </summary>
                private readonly VideoLayouts _setLayout;

                public SetLayoutResult(VideoLayouts setLayout)
                {
                    _setLayout = setLayout;
                }

                public override T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => setLayout(_setLayout);
            }

            public class SetCustomLayoutResult : Result
            {
                private readonly System.Reactive.Unit _SetCustomLayout;

                public SetCustomLayoutResult(System.Reactive.Unit SetCustomLayout)
                {
                    _SetCustomLayout = SetCustomLayout;
                }

                /// <summary>
                /// Calls the sixth handler, SetCustomLayout, with the Unit stored by the factory.
                /// </summary>
                public override T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => SetCustomLayout(_SetCustomLayout);
            }

            public class ChooseLanguageResult : Result
            {
                private readonly System.Reactive.Unit _chooseLanguage;

                public ChooseLanguageResult(System.Reactive.Unit chooseLanguage)
                {
                    _chooseLanguage = chooseLanguage;
                }

                public override T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => chooseLanguage(_chooseLanguage);
            }

            public class ShowInfoResult : Result
            {
                private readonly System.Reactive.Unit _showInfo;

                public ShowInfoResult(System.Reactive.Unit showInfo)
                {
                    _showInfo = showInfo;
                }

                /// <summary>
                /// This is the last case in the parameter order, and it passes its Unit to
                /// showInfo.
                /// </summary>
                public override T Match<T>(Func<Updater.Update, T> update, Func<System.Reactive.Unit, T> exit, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => showInfo(_showInfo);
            }
        }
    }
}
