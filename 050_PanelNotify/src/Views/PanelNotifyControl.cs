/*
 * Empty control type; its look comes entirely from a style's template.
 */
using System.Windows;
using System.Windows.Controls;

namespace PanelNotify.Views
{
    class PanelNotifyControl : Control
    {
    }
}
