using System.Windows;
using System.Windows.Controls;

namespace Updater.Ui.Controls
{
    class UpdaterControl : Control
    {
        public UpdaterControl()
        {
            
        }
    }
}
