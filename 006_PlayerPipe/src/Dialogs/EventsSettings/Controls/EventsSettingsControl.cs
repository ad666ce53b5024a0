/*
 * Empty WPF control that serves as the events settings dialog content.
 */
using System.Windows.Controls;

namespace Player.Pipe.Dialogs.EventsSettings.Controls;

internal class EventsSettingsControl : Control
{
}
