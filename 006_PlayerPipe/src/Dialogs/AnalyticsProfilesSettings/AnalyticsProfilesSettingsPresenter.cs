/*
 * Shows the analytics-profiles dialog through the content presenter and turns the view model's
 * outcomes into one presenter result. On apply, the chosen presets and the enable flag are pushed
 * to the analytics module and the result is done. On cancel, the result is cancel. Adding a
 * profile opens a nested dialog, and its completion maps to a skip result. The returned sequence
 * stops after its first item, or when the window is closed, and the dialog is then closed by the
 * presenter.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Loggers;
using Microsoft.Win32;
using Player.Pipe.Dialogs.AnalyticsProfilesSettings.Controls;
using Player.Pipe.Dialogs.AnalyticsProfilesSettings.Model;
using Player.Pipe.Dialogs.AnalyticsProfilesSettings.ViewModels;
using Player.Results;
using AddProfileViewModel = Player.Pipe.Dialogs.AnalyticsProfilesSettings.ViewModels.AddProfileViewModel;
using AnalyticsProfilesSettingsViewModel = Player.Pipe.Dialogs.AnalyticsProfilesSettings.ViewModels.AnalyticsProfilesSettingsViewModel;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using VAnalytics.Config;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings
{
	class AnalyticsProfilesSettingsPresenter
	{
        private readonly string id;

        public AnalyticsProfilesSettingsPresenter(string id)
        {
            this.id = id;
        }

        public IObservable<CalibrationSettingsPresenter.Result> Start(IContentPresenter iPresenter, VAnalytics.CYVIVIA.IVaModule analytics, VAnalyticsConfigManager confMngr)
        {
            DialogWindow dlg = new()
            {
                SizeToContent = SizeToContent.Width,
                Height = 500,
                Title = Application.Current.TryFindResource("AnalyticsProfiles")?.ToString(),
            };

            AnalyticsProfilesSettingsControl c = new AnalyticsProfilesSettingsControl();
            dlg.Content = c;


            AnalyticsProfilesSettingsViewModel vm = new AnalyticsProfilesSettingsViewModel(id, confMngr);
            c.DataContext = vm;

            iPresenter.Show(dlg, true, false);
            // Read from the module after the dialog is shown, as the inverse of its enabled state,
            // so the checkbox starts in the module's current state.
            vm.AnalyticsDisabled = !analytics.GetEnableAnlytics();
           
            // Each view-model result maps to an inner observable. Switch keeps only the latest
            // one, so a new result drops any add-preset dialog still pending.
            var obs = vm.Start(analytics).Select(it =>
            {
                return it.Match(presets =>
                {
                    // Read at apply time, so a toggle the user made in the dialog is honoured.
                    bool enableAnalytics = !vm.AnalyticsDisabled;
                    // A failure here is only logged. The result below is still done, so the dialog
                    // closes either way.
                    try
                    {
                        analytics.SetPresetsAndEnable(presets, enableAnalytics);
                    }
                    catch(Exception e)
                    {
                        LoggerEx.Log(e);
                    }

                    return Observable.Return(CalibrationSettingsPresenter.Result.ReturnWithDone(Unit.Default));

                }, i => Observable.Return(CalibrationSettingsPresenter.Result.ReturnWithCancel(i)),
                    i=> ShowAddPreset(iPresenter, analytics).Select(_ => CalibrationSettingsPresenter.Result.SkipReturn()));
            }, e =>
            {
                LoggerEx.Log(e);
            }).Switch();

            // Closing the window counts as cancel, and Take(1) ends the sequence on the first item
            // from either source.
            return
                 CalibrationSettingsPresenter.Result.Merge(obs)
                .Merge(dlg.ObserveClosed().Select(_ => CalibrationSettingsPresenter.Result.ReturnWithCancel(Unit.Default), e=> LoggerEx.Log(e)))
                    .Take(1)

                .FinallySafe(() => iPresenter.Close(dlg, null), e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Shows the add-profile dialog and emits once, when the profile is applied, cancelled or
        /// the window is closed. Choosing a file keeps the dialog open.
        /// </summary>
        private IObservable<Unit?> ShowAddPreset(IContentPresenter iPresenter, VAnalytics.CYVIVIA.IVaModule analytics)
        {
            DialogWindow dlg = new()
            {
                SizeToContent = SizeToContent.Height,
                Width = 500,
                Title = Application.Current.TryFindResource("AddProfile")?.ToString(),
            };

            AddProfileControl c = new AddProfileControl();
            dlg.Content = c;

            AddProfileViewModel vm = new AddProfileViewModel();
            c.DataContext = vm;

            iPresenter.Show(dlg, true, false);

            // Carries the picked file back into the view model's Start, which fills in Path and
            // Name from it.
            Subject<PresetInfoModel> subjPath = new();
            
            return
                 vm.Start(subjPath).Select(it =>
                {
                    // Cancel gives Unit. Apply registers the preset path and name with the module.
                    // Choose-file opens a file picker.
                    return it.Match<Unit?>(_ => Unit.Default,
                        model => 
                        {
                            analytics.AddPreset(model.Path, model.Name);
                            return Unit.Default;
                    },
                        _ =>
                        {
                            OpenFileDialog ofd = new OpenFileDialog();
                            ofd.Filter = "Analytics presets|*.preset";
                            if (ofd.ShowDialog() == true)
                            {
                                var path = ofd.FileName;
                                // Builds the display name from the file name with underscores as
                                // spaces. For example, "lobby_east_v2.preset" gives "lobby east
                                // v2".
                                var name = string.Join(" ", Path.GetFileNameWithoutExtension(path).Split('_'));
                                subjPath.OnNext(new PresetInfoModel(name, ofd.FileName));
                            }

                            // Null is dropped by the Where below, so choosing a file does not end
                            // the dialog.
                            return null;
                        });
                })
                .Merge(dlg.ObserveClosed().Select(_ => (Unit?)Unit.Default))
                .Where(i => i.HasValue)
                .Take(1)
                .FinallySafe(() => iPresenter.Close(dlg, null), e => LoggerEx.Log(e));
        }

        private void Match(Unit done, Unit cancel)
        {

        }
    }
}
