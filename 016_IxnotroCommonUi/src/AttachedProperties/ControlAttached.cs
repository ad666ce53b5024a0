using System.Windows;
using System.Windows.Input;

namespace Ixnotro.Common.Ui.AttachedProperties
{
  /// <summary>
  /// The command an editor behaviour runs with the editor's new value.
  /// </summary>
  public static class ControlAttached
  {
    public static readonly DependencyProperty CommandProperty =
      DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ControlAttached), new PropertyMetadata(null));

    public static ICommand GetCommand(DependencyObject target) => (ICommand)target.GetValue(CommandProperty);

    public static void SetCommand(DependencyObject target, ICommand value) => target.SetValue(CommandProperty, value);
  }
}
