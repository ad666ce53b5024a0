/*
 * Runs the video panel settings page: the view model shows the current panel and UI configuration,
 * and layout and player choices are written to the config managers as soon as they are made. The
 * presenter's confirm or cancel outcome becomes the page's result. Confirm writes layout, player
 * and idle timeout and returns the chosen layout type; cancel returns a cancel result. The
 * live-edit stream and the outcome stream are merged into one.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Interfaces;
using Result = Ixnotro.Common.Ui.Results.SettingsResult.Result;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelVideoChannels.PanelsSettings.ViewModels;
using DravoDor.PanelVideoChannels.PanelsSettings.Views.Controls;
using DravoDor.Config;
using UtilsDisposables;

namespace DravoDor.PanelVideoChannels
{
    public class VideoPanelSettingContext : IGeneralSettings
    {
        private readonly IVideoPanelConfigManager _videoPanelConfManager;
        private readonly UiConfigManager _uiConfMngr;

        public VideoPanelSettingContext(IVideoPanelConfigManager videoPanelConfManager, UiConfigManager uiCfgMngr)
        {
            _videoPanelConfManager = videoPanelConfManager;
            _uiConfMngr = uiCfgMngr;
        }

        /// <summary>
        /// The control is handed to the presenter first, and the view model then receives both
        /// configuration streams to fill in its selections.
        /// </summary>
        public IObservable<Result> Start(ICommonSettingsPresenter iPresenter)
        {
            var rc = new CompositeTrack();

            var viewModel = new VideoPanelSettingsViewModel();
            var v = new VideoPanelSettingsControl {DataContext = viewModel};

            // Only the confirm branch writes IdleTimeout, so unlike layout and player it is not
            // applied while editing. The null filter keeps the merged stream free of empty
            // results.
            var preview = iPresenter
                              .Show(v)
                              .Select(
                                  p =>
                                      p.Match(
                                          _ =>
                                          {
                                              _videoPanelConfManager.SetVideoPanelType(
                                                  viewModel.SelectedLayout);
                                              _uiConfMngr.SetPlayerType(viewModel.SelectedPlayer);
                                              _uiConfMngr.SetIdleTimeout(viewModel.IdleTimeout);
                                              return Result
                                                  .ReturnWithLayoutType(viewModel.SelectedLayout);
                                          },
                                          _ => Result.ReturnWithCancel(System.Reactive.Unit.Default)
                                      ),
                                  e => { Loggers.LoggerEx.Log(e); }
                              )
                              .Where(
                                  i => i != null
                              );

            // Each layout or player selection is written immediately and reported as a skip, so
            // nothing reaches the caller until confirm or cancel.
            var main = viewModel.Start(
                                    _videoPanelConfManager.ObserveConfig,
                                    _uiConfMngr.ObserveConfig
                                )
                                .Select(
                                    i => i.Match(
                                              lt =>
                                              {
                                                  _videoPanelConfManager.SetVideoPanelType(lt);
                                                  return Result.SkipReturn();
                                              },
                                              pt =>
                                              {
                                                  _uiConfMngr.SetPlayerType(pt);
                                                  return Result.SkipReturn();
                                              }
                                          ),
                                    e => { Loggers.LoggerEx.Log(e); }
                                );

            // Skips from live edits and the single confirm or cancel result share one output
            // stream.
            return Result.Merge(main, preview);
        }
    }
}
