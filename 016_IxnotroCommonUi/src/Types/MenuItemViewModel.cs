/*
 * Describes a menu entry whose disabled flag, icon key, command, command parameter and name key
 * are dependency properties, so bindings follow changes made after construction. The Guid Id is a
 * plain property. Update reassigns all values in the same order as the constructor, so one
 * instance can be reused for a different item.
 */
using System;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Types
{
  public class MenuItemViewModel : DependencyObject
  {
    /// <summary>
    /// Each property is registered through PropDpEx.Register with this class as owner and read back
    /// through the typed wrappers below.
    /// </summary>
    public static readonly DependencyProperty DisabledProperty = PropDpEx.Register<MenuItemViewModel>("Disabled");
    public static readonly DependencyProperty IconResProperty = PropDpEx.Register<MenuItemViewModel>("IconRes");

    public static readonly DependencyProperty CommandParameterProperty =
      PropDpEx.Register<MenuItemViewModel>("CommandParameter");

    public static readonly DependencyProperty NameResProperty = PropDpEx.Register<MenuItemViewModel>("NameRes");
    public static readonly DependencyProperty CommandProperty = PropDpEx.Register<MenuItemViewModel>("Command");

    public MenuItemViewModel(Guid id, string nameRes, ICommand command, object commandParam, string iconRes)
    {
      Id = id;
      CommandParameter = commandParam;
      IconRes = iconRes;
      NameRes = nameRes;
      Command = command;
    }

    /// <summary>
    /// Id is not a dependency property, so when Update changes it, bindings receive no change
    /// notification.
    /// </summary>
    public Guid Id { get; private set; }

    public bool Disabled
    {
      get => (bool) GetValue(DisabledProperty);
      set => SetValue(DisabledProperty, value);
    }

    public string IconRes
    {
      get => (string) GetValue(IconResProperty);
      set => SetValue(IconResProperty, value);
    }

    public object CommandParameter
    {
      get => GetValue(CommandParameterProperty);
      set => SetValue(CommandParameterProperty, value);
    }

    public string NameRes
    {
      get => (string) GetValue(NameResProperty);
      set => SetValue(NameResProperty, value);
    }

    public ICommand Command
    {
      get => (ICommand) GetValue(CommandProperty);
      set => SetValue(CommandProperty, value);
    }

    /// <summary>
    /// As with any DependencyObject, GetValue and SetValue work only on the thread that created the
    /// instance, so Update must be called on that thread.
    /// </summary>
    public void Update(Guid id, string nameRes, ICommand command, object commandParam, string iconRes)
    {
      Id = id;
      CommandParameter = commandParam;
      IconRes = iconRes;
      NameRes = nameRes;
      Command = command;
    }
  }
}
