/*
 * Declares no members of its own; everything comes from Control.
 */
using System.Windows.Controls;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.Controls;

internal class ChannelInfoSettingsControl : Control;
