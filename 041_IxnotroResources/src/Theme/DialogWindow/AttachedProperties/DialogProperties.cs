/*
 * Declares the attached bool property CantMinimize, false by default, whose typed accessors accept
 * only DialogWindow targets.
 */
using System.Windows;
using Ixnotro.Common.Ui.Control;

namespace Ixnotro.Resources.Theme.DialogWindow.AttachedProperties;

/// <summary>
///     <para>
///         プロパティ付加オブジェクト
///     </para>
/// </summary>
public static class DialogProperties
{
    /// <summary>
    ///     <para>
    ///         <see cref="CantMinimize"/> プロパティの依存関係を表します。
    ///     </para>
    /// </summary>
    public static readonly DependencyProperty CantMinimizeProperty =
        DependencyProperty.RegisterAttached("CantMinimize", typeof(bool), typeof(DialogProperties), new PropertyMetadata(false));

    /// <summary>
    /// A window on which the property was never set returns the false default.
    /// </summary>
    public static bool GetCantMinimize(Ixnotro.Common.Ui.Control.DialogWindow target) => (bool)target.GetValue(CantMinimizeProperty);

    public static void SetCantMinimize(Ixnotro.Common.Ui.Control.DialogWindow target, bool value) => target.SetValue(CantMinimizeProperty, value);
}
