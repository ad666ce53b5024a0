/*
 * Models every outcome of the main menu as a closed set of cases. Static factories build one
 * nested subclass per case, each storing its payload, and Match dispatches a result to exactly one
 * caller-supplied handler for that case. Merge joins several result streams into one and removes
 * SkipResult items, so a source can map an input to nothing while staying an IObservable<Result>,
 * and subscribers only ever match real outcomes.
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
    /// Serves only as a container for the nested Result hierarchy and has no members of its own.
    /// </summary>
    public class MainMenuViewModel
    {
        public abstract class Result
        {
            /// <summary>
            /// Rx Merge interleaves items from all sources in arrival order, and the type test
            /// drops every SkipResult, which matters because SkipResult.Match returns default(T)
            /// without calling any handler.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) => param.Merge().Where(it => !(it is SkipResult));

            /// <summary>
            /// Each call allocates a new SkipResult, but Merge filters by type rather than by
            /// reference, so every such instance is dropped.
            /// </summary>
            public static Result SkipReturn() => new SkipResult();

            public static Result ReturnWithUpgrade(Updater.Update upgrade) => new UpgradeResult(upgrade);

            /// <summary>
            /// The Unit argument carries no data; it gives this and the other Unit factories the
            /// shape Func&lt;Unit, Result&gt;, so they can be passed straight to Select over a Unit
            /// stream.
            /// </summary>
            public static Result ReturnWithLicense(System.Reactive.Unit license) => new LicenseResult(license);

            public static Result ReturnWithSettings(System.Reactive.Unit settings) => new SettingsResult(settings);

            public static Result ReturnWithSetLayout(VideoLayouts setLayout) => new SetLayoutResult(setLayout);

            public static Result ReturnWithSetCustomLayout(System.Reactive.Unit SetCustomLayout) => new SetCustomLayoutResult(SetCustomLayout);

            public static Result ReturnWithChooseLanguage(System.Reactive.Unit chooseLanguage) => new ChooseLanguageResult(chooseLanguage);

            public static Result ReturnWithShowInfo(System.Reactive.Unit showInfo) => new ShowInfoResult(showInfo);

            /// <summary>
            /// The caller passes one handler per case in this fixed order, and each subclass calls
            /// only its own handler with its stored payload and returns that handler's value, so
            /// adding a case means a new parameter here, in every override and at every call site.
            /// </summary>
            public abstract T Match<T>(Func<Updater.Update, T> upgrade, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo);

            /// <summary>
            /// Protected, so instances come only through the factories or through derived classes
            /// such as the nested cases.
            /// </summary>
            protected Result()
            {
            }

            public class SkipResult : Result
            {
                /// <summary>
                /// Calls no handler and returns default(T), for example null for a reference type
                /// or 0 for int, which is why Merge removes this case before subscribers match.
                /// </summary>
                public override T Match<T>(Func<Updater.Update, T> upgrade, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => default;
            }

            public class UpgradeResult : Result
            {
                /// <summary>
                /// Stores the Update payload as given, and Match hands it to the upgrade handler.
                /// </summary>
                private readonly Updater.Update _upgrade;

                public UpgradeResult(Updater.Update upgrade)
                {
                    _upgrade = upgrade;
                }

                public override T Match<T>(Func<Updater.Update, T> upgrade, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => upgrade(_upgrade);
            }

            public class LicenseResult : Result
            {
                private readonly System.Reactive.Unit _license;

                public LicenseResult(System.Reactive.Unit license)
                {
                    _license = license;
                }

                public override T Match<T>(Func<Updater.Update, T> upgrade, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => license(_license);
            }

            public class SettingsResult : Result
            {
                private readonly System.Reactive.Unit _settings;

                public SettingsResult(System.Reactive.Unit settings)
                {
                    _settings = settings;
                }

                public override T Match<T>(Func<Updater.Update, T> upgrade, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => settings(_settings);
            }

            public class SetLayoutResult : Result
            {
                /// <summary>
                /// This is the only case whose payload carries information besides Update: the
                /// chosen preset, which is passed to the setLayout handler.
                /// </summary>
                private readonly VideoLayouts _setLayout;

                public SetLayoutResult(VideoLayouts setLayout)
                {
                    _setLayout = setLayout;
                }

                public override T Match<T>(Func<Updater.Update, T> upgrade, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => setLayout(_setLayout);
            }

            public class SetCustomLayoutResult : Result
            {
                private readonly System.Reactive.Unit _SetCustomLayout;

                public SetCustomLayoutResult(System.Reactive.Unit SetCustomLayout)
                {
                    _SetCustomLayout = SetCustomLayout;
                }

                /// <summary>
                /// Dispatches to the fifth handler, SetCustomLayout, and the field holds only the
                /// Unit passed to the factory.
                /// </summary>
                public override T Match<T>(Func<Updater.Update, T> upgrade, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => SetCustomLayout(_SetCustomLayout);
            }

            public class ChooseLanguageResult : Result
            {
                private readonly System.Reactive.Unit _chooseLanguage;

                public ChooseLanguageResult(System.Reactive.Unit chooseLanguage)
                {
                    _chooseLanguage = chooseLanguage;
                }

                public override T Match<T>(Func<Updater.Update, T> upgrade, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => chooseLanguage(_chooseLanguage);
            }

            public class ShowInfoResult : Result
            {
                private readonly System.Reactive.Unit _showInfo;

                public ShowInfoResult(System.Reactive.Unit showInfo)
                {
                    _showInfo = showInfo;
                }

                /// <summary>
                /// This is the last case in Match's parameter order, and showInfo receives the
                /// stored Unit.
                /// </summary>
                public override T Match<T>(Func<Updater.Update, T> upgrade, Func<System.Reactive.Unit, T> license, Func<System.Reactive.Unit, T> settings, Func<VideoLayouts, T> setLayout, Func<System.Reactive.Unit, T> SetCustomLayout, Func<System.Reactive.Unit, T> chooseLanguage, Func<System.Reactive.Unit, T> showInfo) => showInfo(_showInfo);
            }
        }
    }
}
