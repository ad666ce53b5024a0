/*
 * Both methods ask for a target file with a save dialog owned by the window that hosts the view,
 * then pass the chosen path to CsvExportGenerator. Cancelling the dialog writes nothing, and each
 * method returns null in every case.
 */
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;
using Microsoft.Win32;
using System.Reactive;
using System.Windows;
using UtilsCommon;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics
{
    internal static class ExportUtil
    {
        public static Unit? ExportHistogramsToCsv(ExportHistogramsModel model, FrameworkElement view)
        {
            var parent = view.FindVisualAncestor<Window>();
            var dlg = new SaveFileDialog();
            // The default name joins the cleaned channel name, a localized label, and the From and
            // To times, using hyphens so that no colon appears in the file name.
            dlg.FileName = $"{model.ChannelName.RemoveSpecialCharacters()} {(string)view.TryFindResource("EventsArchive")} {model.From:yyyy-MM-dd HH-mm} {(string)view.TryFindResource("To")} {model.To:yyyy-MM-dd HH-mm}";  // Default file name
            dlg.DefaultExt = ".csv";
            dlg.Filter = (string)view.TryFindResource("File") + " CSV (.csv)|*.csv";          // Filter files by extension
            // ShowDialog returns a nullable bool, and only an explicit true leads to a write.
            if (dlg.ShowDialog(parent) == true)
            {
                CsvExportGenerator.StoreHistogramReport(dlg.FileName, model.Histograms);
            }
            return null;
        }

        /// <summary>
        /// This follows the same dialog flow as the histogram export but writes the event list
        /// instead.
        /// </summary>
        public static Unit? ExportEventsToCsv(ExportEventsModel model, FrameworkElement view)
        {
            var parent = view.FindVisualAncestor<Window>();
            var dlg = new SaveFileDialog();
            dlg.FileName = $"{model.ChannelName.RemoveSpecialCharacters()} {(string)view.TryFindResource("EventsArchive")} {model.From:yyyy-MM-dd HH-mm} {(string)view.TryFindResource("To")} {model.To:yyyy-MM-dd HH-mm}";  // Default file name
            dlg.DefaultExt = ".csv";
            dlg.Filter = (string)view.TryFindResource("File") + " CSV (.csv)|*.csv";          // Filter files by extension
            if (dlg.ShowDialog(parent) == true)
            {
                CsvExportGenerator.StoreEventsReport(dlg.FileName, model);
            }
            return null;
        }
    }
}
