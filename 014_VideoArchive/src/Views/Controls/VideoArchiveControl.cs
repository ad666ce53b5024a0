/*
 * An empty Control subclass; the presenter sets its DataContext to the view model.
 */
using System.Windows.Controls;


namespace VideoArchive.Views.Controls
{
    class VideoArchiveControl : Control
    {
        public VideoArchiveControl()
        {
        }
    }
}
