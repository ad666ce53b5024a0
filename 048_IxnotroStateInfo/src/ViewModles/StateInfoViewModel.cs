/*
 * Drives the state-info panel: the channel rows, an error flag that follows the online state, a
 * loading flag, and autostart through a shortcut in the user's Startup folder. The constructor
 * sets up the autostart command, and Start then wires the input streams. Rows are rebuilt from the
 * states, permissions and UI-password streams, while menu clicks from every row are merged into
 * the returned result stream. Start captures SynchronizationContext.Current for online updates, so
 * it needs to be called on the UI thread. Every subscription goes into one track, which is
 * disposed when the returned stream ends or is unsubscribed.
 */
using Ixnotro.Common.Models;
using Ixnotro.StateInfo.Properties;
using Ixnotro.Service.Contract;
using Ixnotro.Core.Interfaces.Permissions;
using Loggers;
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using UtilsDisposables;
using UtilsIPC;
using UtilsWpf;
using log4net.Repository.Hierarchy;
using Result = Ixnotro.StateInfo.Results.StateInfoViewModel.Result;

namespace Ixnotro.StateInfo.ViewModles
{
    public class StateInfoViewModel : DependencyObject
    {
        /// <summary>
        /// Also names the startup shortcut file, which is AppName + ".lnk" in the Startup folder.
        /// </summary>
        readonly string AppName;

        #region InOnAutostart notify property
        public static readonly DependencyProperty InOnAutostartProperty = PropDpEx.Register<StateInfoViewModel, bool>();
        public bool InOnAutostart
        {
            get { return (bool)GetValue(InOnAutostartProperty); }
            set { SetValue(InOnAutostartProperty, value); }
        }
        #endregion InOnAutostart notify property


        void Match(InfoSettingsRequest openSettings)
        {
        }

        #region IsError notify property
        public static readonly DependencyProperty IsErrorProperty = PropDpEx.Register<StateInfoViewModel, bool>();
        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }
        #endregion IsError notify property

        #region Loading notify property
        public static readonly DependencyProperty LoadingProperty = PropDpEx.Register<StateInfoViewModel, bool>();
        public bool Loading
        {
            get { return (bool)GetValue(LoadingProperty); }
            set { SetValue(LoadingProperty, value); }
        }
        #endregion Loading notify property

        public ICommand SetAutostartCommand { get; }

        public FastObservableCollection<ChannelStateInfoViewModel> Channels { get; } = new FastObservableCollection<ChannelStateInfoViewModel>();

        public StateInfoViewModel(string brandName)
        {
            AppName = brandName;

            // These stay true until the streams deliver. The first combined channel update clears
            // Loading, and the first online value sets IsError.
            Loading = true;
            IsError = true;
            var c = Assembly.GetEntryAssembly().Location;

            // True creates the shortcut and false deletes it. InOnAutostart takes the requested
            // value only if the file operation succeeds, and any exception sets it to false.
            SetAutostartCommand = new SimpleCommand<bool>(b =>
            {
                try
                {
                    if (b)
                        CreateShortcut();
                    else
                        DeleteStartup(AppName);
                    InOnAutostart = b;
                }
                catch { InOnAutostart = false; return; }
            });
        }

        /// <summary>
        /// Autostart counts as on whenever the shortcut file exists; its target is not checked.
        /// </summary>
        bool CheckStartup(string appName)
        {
            return File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), appName + ".lnk"));
        }
        void DeleteStartup(string appName)
        {
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), appName + ".lnk"));
        }
        /// <summary>
        /// Builds the shortcut through the Windows Script Host COM object. It points to the entry
        /// assembly and uses that assembly's folder as the working directory, and its path is the
        /// same file that CheckStartup and DeleteStartup use.
        /// </summary>
        void CreateShortcut()
        {
            FileInfo target = new FileInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
            string shortcutLocation = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.Startup), Path.DirectorySeparatorChar, AppName, ".lnk");

            var shell = new IWshRuntimeLibrary.WshShell();

            // Create the shortcut
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutLocation);
            shortcut.TargetPath = target.FullName;
            shortcut.WorkingDirectory = target.Directory.FullName;
            shortcut.Save();
        }

        public IObservable<Result> Start(
            IObservable<bool> obseUiPassword,
            IObservable<ChannelStateInf[]> obsStates,
            IObservable<uint> obsPerm,
            IObservable<bool> obsIsOnline)
        {
            var tr = new CompositeTrack();

            // The shortcut state is read again on every call to Start.
            InOnAutostart = CheckStartup(AppName);

            // Marshalled to the context captured here. IsError is the inverse of the online value.
            SafeEx.Subscribe(obsIsOnline.ObserveOn(SynchronizationContext.Current), i => IsError = !i, e => e.Log(), tr);

            #region Commands
            var OpenInfoCommand = new SubjectCommand<string>();
            var OpenCalibrationCommand = new SubjectCommand<string>();
            var OpenHeatmapCommand = new SubjectCommand<string>();
            var ObserveAnalyticsProfiles = new SubjectCommand<string>();
            var ObserveRecordingSettings = new SubjectCommand<string>();
            var ObserveEventsSettings = new SubjectCommand<string>();
            var SelectCommand = new SubjectCommand<string>();
            // Sets Selected to true on every row whose Id matches and false on all other rows.
            SafeEx.Subscribe(SelectCommand, id => Channels.ForEach(i => i.Selected = i.Id == id), e => e.Log(), tr);
            #endregion Commands

            // CombineLatest emits nothing until all three streams have produced a value. After
            // that, any new value on one of them rebuilds every row.
            SafeEx.Subscribe(obsStates.CombineLatest(obsPerm, obseUiPassword, (chans, perm, isUipass) => new { chans, perm, isUipass }), i =>
            {
                Loading = false;
                var chans = i.chans;
                // The selected id is saved before the rows are replaced, so the selection survives
                // each rebuild.
                var selId = Channels.FirstOrDefault(c => c.Selected)?.Id;

                // Rows are sorted by name, and all of them share the same command instances, so
                // clicks from any row flow into the single merged stream below.
                var chanViewModels = SafeEx.Select(chans.OrderBy(it => it.Name), it => new ChannelStateInfoViewModel(it.Id, it.Name, it.State, i.perm, i.isUipass,
                    OpenInfoCommand,
                    OpenCalibrationCommand,
                    OpenHeatmapCommand,
                    ObserveAnalyticsProfiles,
                    ObserveRecordingSettings,
                    ObserveEventsSettings, SelectCommand)
                { Selected = selId == it.Id }, e => e.Log()).ToArray();

                ("Channls states: " + chanViewModels.Length).Log();

                Channels.ReplaceCollection(chanViewModels);
            }, e => e.Log(), tr);

            // All six menu actions are funnelled into one stream of settings requests; plain
            // channel settings use the Info type.
            var openSettings = Observable.Merge
                (
                OpenInfoCommand.Select(id => new InfoSettingsRequest(id, SettingsType.Info)),
                OpenCalibrationCommand.Select(id => new InfoSettingsRequest(id, SettingsType.Calibration)),
                OpenHeatmapCommand.Select(id => new InfoSettingsRequest(id, SettingsType.Heatmap)),
                ObserveAnalyticsProfiles.Select(id => new InfoSettingsRequest(id, SettingsType.AnalyticsProfiles)),
                ObserveRecordingSettings.Select(id => new InfoSettingsRequest(id, SettingsType.Recording)),
                ObserveEventsSettings.Select(id => new InfoSettingsRequest(id, SettingsType.Events))
                );

            // Finally disposes the tracked subscriptions when the stream completes or fails, or
            // when its subscriber disposes it.
            return Result.Merge
                (
                SafeEx.Select(openSettings, m => Result.ReturnWithOpenSettings(m), e => e.Log())
                )
                .Finally(tr.Dispose);
        }
    }
}
