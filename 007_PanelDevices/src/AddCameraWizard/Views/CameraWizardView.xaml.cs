/*
 * A bare control whose look comes entirely from its style.
 */
using System.Windows;
using System.Windows.Controls;

namespace PanelDevices.AddCameraWizard.Views
{
    internal class CameraWizardView : Control
    {
        public CameraWizardView()
        {
            
        }
    }
}
