using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Resources.Defines;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.InfoDialog;
using DravoDor.Windows.ViewModels;
using Loggers;
using SettingsDialogPresenter;
using Updater;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = DravoDor.Results.MainWindowPresenter.Result;

namespace DravoDor.Windows.Presenters
{
    public partial class MainWindowPresenter
    {
        /// <summary>
        /// Runs the main menu: every menu choice opens its dialog or changes the stored layout.
        /// Only an update the user agrees to, a new language or the user closing the window end
        /// up as results for the caller; everything else yields SkipReturn.
        /// </summary>
        private IObservable<Result> StartMain(MainWindow view, IContentPresenter dlgPresenter,
            MainWindowViewModel viewModel, ISettingsContext compositeSettings, IObservable<Update> obsUpdater)
        {
            var disp = new CompositeTrack();
            var confMngr = disp.AddNew(VideoPanelConfigManager.Get());

            var obsPanelConfig = confMngr.ObserveConfig
                .Select(i => i.Current)
                .ObserveOnSafe(SynchronizationContext.Current);

            var obsIsOnline = _engine.ObserveIsOnline.ObserveOnSafe(SynchronizationContext.Current);

            var menuResult = viewModel.Start(obsIsOnline, obsUpdater, obsPanelConfig)
                .Select(it => it.Match(
                    upd => upd == null
                        ? Observable.Return(Result.SkipReturn())
                        : CheckUpdate(dlgPresenter, upd.Version, upd.Message, upd.Link),
                    _ => Observable.Return(Result.ReturnWithExit(Unit.Default)),
                    _ => ShowLicense(dlgPresenter),
                    _ => ShowSettings(view, compositeSettings),
                    layout =>
                    {
                        confMngr.SetLayout(layout);
                        return Observable.Return(Result.SkipReturn());
                    },
                    _ => SetCustomLayout(view, dlgPresenter, obsPanelConfig, confMngr),
                    _ => ChooseLanguage(dlgPresenter),
                    _ => ShowInfo(dlgPresenter)), e => LoggerEx.Log(e))
                .Merge();

            // With an explicit shutdown mode nothing else ends the client when the user closes the
            // main window.
            var closeResult = view.ObserveClosing().Select(_ => Result.ReturnWithExit(Unit.Default));

            return Result.Merge(menuResult, closeResult)
                .FinallySafe(() => disp.Dispose(e => LoggerEx.Log(e)), e => LoggerEx.Log(e));
        }

        /// <summary>
        /// One run of the licence dialog; it ends with the first thing the dialog does.
        /// </summary>
        private IObservable<Result> ShowLicense(IContentPresenter dlgPresenter)
        {
            return _licPresenter.Start(dlgPresenter)
                .Take(1)
                .Switch()
                .Select(_ => Result.SkipReturn(), e => LoggerEx.Log(e));
        }

        /// <summary>
        /// The common settings dialog with the storage, video panel and global pages. The pages save
        /// the panel layout and player themselves; the storage folders and the global config the
        /// dialog returns on apply go to the engine.
        /// </summary>
        private IObservable<Result> ShowSettings(Window owner, ISettingsContext compositeSettings)
        {
            return new SettingsPresenter(compositeSettings)
                .Start(owner)
                .Take(1)
                .Select(results =>
                {
                    foreach (var r in results)
                        r.Match(
                            _ => Unit.Default,
                            p =>
                            {
                                _engine.SetGlobalStoragePathes(p.SnapPath, p.RecPath);
                                return Unit.Default;
                            },
                            _ => Unit.Default,
                            _ => Unit.Default,
                            c =>
                            {
                                _engine.SetGlobalConfig(c);
                                return Unit.Default;
                            });
                    return Result.SkipReturn();
                }, e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Asks for the rows and columns of the custom grid and stores them on apply.
        /// </summary>
        private IObservable<Result> SetCustomLayout(Window view, IContentPresenter dlgPresenter,
            IObservable<VideoPanelConfigModel> obsPanelConfig, VideoPanelConfigManager confMngr)
        {
            return new SetCustomLayoutPresenter(dlgPresenter)
                .Start(view, obsPanelConfig)
                .Select(it => it.Match(
                    inf =>
                    {
                        confMngr.SetCustomLayout(inf.Columns, inf.Rows);
                        return Result.SkipReturn();
                    },
                    _ => Result.SkipReturn()), e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Lists the locales with the current one ticked; on yes the first ticked locale other
        /// than the current one becomes the result.
        /// </summary>
        private IObservable<Result> ChooseLanguage(IContentPresenter dlgPresenter)
        {
            var current = Ixnotro.Resources.ResourceManager.CurrentLocale;
            var items = Ixnotro.Resources.ResourceManager.LocaleInfos
                .Select(l => new ChooseViewModel(l.Locale, l.Name, l.Locale == current, l.Locale == Locales.EnEN))
                .ToArray();
            var dlg = new ChooseDialog
            {
                Title = Application.Current.TryFindResource("Choose")?.ToString(),
                Items = items
            };
            if (!dlgPresenter.ShowModal<bool>(dlg))
                return Observable.Return(Result.SkipReturn());

            var picked = items.FirstOrDefault(i => i.Value && (Locales) i.Data != current);
            return Observable.Return(picked == null
                ? Result.SkipReturn()
                : Result.ReturnWithSetLocale((Locales) picked.Data));
        }

        /// <summary>
        /// The about dialog: version, licence and location name, until it is closed.
        /// </summary>
        private IObservable<Result> ShowInfo(IContentPresenter dlgPresenter)
        {
            return new InfoDialogPresenter()
                .Start(dlgPresenter, _version,
                    _licManager.ObserveLicenseState.ObserveOnSafe(SynchronizationContext.Current),
                    _engine.ObserveGlobalConfig.Select(c => c.LocationName))
                .Take(1)
                .Select(_ => Result.SkipReturn(), e => LoggerEx.Log(e));
        }
    }
}
