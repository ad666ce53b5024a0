/*
 * Declares an empty WPF control type whose only member is a parameterless constructor.
 */
using System.Windows.Controls;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.Controls
{
   internal class AddProfileControl : Control
   {
      public AddProfileControl()
      {
      }
   }
}
