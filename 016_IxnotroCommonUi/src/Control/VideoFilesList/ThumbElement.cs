/*
 * Declares an empty WPF control type with only a parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixnotro.Common.Ui.Control.VideoFilesList
{
    public class ThumbElement: System.Windows.Controls.Control
    {

        public ThumbElement()
        {
            
        }
    }
}
