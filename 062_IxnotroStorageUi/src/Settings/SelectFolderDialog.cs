using System.Windows.Forms;

namespace Ixnotro.Storage.Ui.Settings
{
    /// <summary>
    /// Folder picker for the storage paths; it opens at the given folder and returns that folder
    /// unchanged when the user cancels.
    /// </summary>
    internal static class SelectFolderDialog
    {
        public static string SelectFolder(string path)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = path, ShowNewFolderButton = true })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : path;
            }
        }
    }
}
