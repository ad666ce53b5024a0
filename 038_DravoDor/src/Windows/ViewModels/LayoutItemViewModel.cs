using System.Windows;
using DravoDor.Configs.PanelVideoChannelsConfig;
using UtilsWpf;

namespace DravoDor.Windows.ViewModels
{
    /// <summary>
    /// One preset grid in the menu; choosing it executes the menu's layout command with Layout.
    /// </summary>
    public class LayoutItemViewModel : DependencyObject
    {
        public VideoLayouts Layout { get; }

        public IObservableCommand<VideoLayouts> Command { get; }

        public LayoutItemViewModel(VideoLayouts layout, IObservableCommand<VideoLayouts> command)
        {
            Layout = layout;
            Command = command;
        }
    }
}
