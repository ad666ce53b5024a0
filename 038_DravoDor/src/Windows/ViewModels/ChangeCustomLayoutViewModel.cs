using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using DravoDor.Configs.PanelVideoChannelsConfig;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.Windows.ViewModels
{
    /// <summary>
    /// Rows and columns of the custom grid being edited; they start from the stored custom size.
    /// </summary>
    public class ChangeCustomLayoutViewModel : DependencyObject
    {
        public static readonly DependencyProperty ColumnsProperty = PropDpEx.Register<int>("Columns", 2);
        public static readonly DependencyProperty RowsProperty = PropDpEx.Register<int>("Rows", 1);

        public int Columns
        {
            get => (int) GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public int Rows
        {
            get => (int) GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        /// <summary>
        /// Takes the stored size once, on the calling (UI) context; disposing stops the wait.
        /// </summary>
        public IDisposable Start(IObservable<VideoPanelConfigModel> obsConfig)
        {
            return obsConfig
                .ObserveOnSafe(SynchronizationContext.Current)
                .Take(1)
                .Subscribe(c =>
                {
                    Columns = c.CustomColumns;
                    Rows = c.CustomRows;
                }, e => LoggerEx.Log(e));
        }
    }
}
