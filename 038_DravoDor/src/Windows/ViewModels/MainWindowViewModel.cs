/*
 * Backs the main window. It shows the version as major.minor.build and builds the main menu view
 * model from the same version, hardware info, permission stream and license manager. Start passes
 * the online, update and panel-config streams into the menu. It then turns each menu choice into a
 * window-level result by matching each case to its Result factory. Null results are filtered out
 * before they reach the caller.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Ui.Interfaces;
using DravoDor.Results;
using Updater;
using RelayCommand = UtilsWpf.RelayCommand;
using Result = DravoDor.Results.MainWindowViewModel.Result;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.HardwareInfo;
using UtilsCommon;
using UtilsWpf;

namespace DravoDor.Windows.ViewModels
{
  public class MainWindowViewModel : DependencyObject
  {
    public static readonly DependencyProperty VersionProperty = PropDpEx.Register("Version");
    public static readonly DependencyProperty UpdateVersionProperty = PropDpEx.Register("UpdateVersion");
    public static readonly DependencyProperty AnimationPanelVisibilityProperty = PropDpEx.Register("AnimationPanelVisibility");

    public MainMenuViewModel MenuModel { get; }
    public bool AnimationPanelVisibility
    {
      get => (bool)GetValue(AnimationPanelVisibilityProperty);
      set => SetValue(AnimationPanelVisibilityProperty, value);
    }
    public string Version
    {
      get => (string)GetValue(VersionProperty);
      set => SetValue(VersionProperty, value);
    }
    public string UpdateVersion
    {
      get => (string)GetValue(UpdateVersionProperty);
      set => SetValue(UpdateVersionProperty, value);
    }
    public IObservableCommand<object> TitleClickCommand { get; }

    public MainWindowViewModel(VersionPlatform version, IHardwareInfo ihwInfo, IObservable<Ixnotro.Core.Interfaces.Permissions.LocationPermissionFlags[]> obsPermissions, ValvoNia.Interfaces.ILicenseManager licManager)
    {
      Version = version.Version.ToString(3);
      // UpdateVersion starts equal to the installed version, so nothing looks newer until
      // something else sets it.
      UpdateVersion = Version;

      MenuModel = new MainMenuViewModel(version.Version.ToString(3), ihwInfo, obsPermissions, licManager);
      // Start does not use this command. Its clicks reach only whoever subscribes to it.
      TitleClickCommand = new SubjectCommand<object>();
    }


    internal IObservable<Result> Start(IObservable<bool> obsIsOnline, IObservable<Update> obsNewVersion, IObservable<Configs.PanelVideoChannelsConfig.VideoPanelConfigModel> obsPanelConfig)
    {
      // The seven factories are given in the order the menu result's Match expects its cases.
      // Changing the order would map menu choices to the wrong window results.
      var obsMenu = MenuModel.Start(obsIsOnline, obsNewVersion, obsPanelConfig)
          .Select(it => it.Match(Result.ReturnWithUpdate, Result.ReturnWithLicense, Result.ReturnWithSettings, Result.ReturnWithSetLayout, Result.ReturnWithSetCustomLayout, Result.ReturnWithChooseLanguage, Result.ReturnWithShowInfo));

      // Merge over a single stream changes nothing. The Where drops any null a factory returns, so
      // subscribers never receive null.
      return Observable.Merge(obsMenu).Where(it => it != null);
    }

    private void Match(Update update, Unit exit, Unit license, Unit settings, Configs.PanelVideoChannelsConfig.VideoLayouts setLayout, Unit SetCustomLayout, Unit chooseLanguage, Unit showInfo)
    {

    }
  }
}
