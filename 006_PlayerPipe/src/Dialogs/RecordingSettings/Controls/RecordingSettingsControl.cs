/*
 * Declares a Control subclass that adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;


namespace Player.Pipe.Dialogs.RecordingSettings.Controls
{
    internal class RecordingSettingsControl : Control
    {
    }
}
