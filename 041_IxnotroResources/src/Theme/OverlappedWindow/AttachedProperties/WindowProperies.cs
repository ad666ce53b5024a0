/*
 * Declares the attached bool property IsDirty for any Window, false unless set.
 */
using System.Windows;

namespace Ixnotro.Resources.Theme.OverlappedWindow.AttachedProperties;

/// <summary>
///     <para>
///         プロパティ付加オブジェクト
///     </para>
/// </summary>
public static class WindowProperies
{
	/// <summary>
	///     <para>
	///         <see cref="IsDirty"/> プロパティの依存関係を表します。
	///     </para>
	/// </summary>
	public static readonly DependencyProperty IsDirtyProperty =
		DependencyProperty.RegisterAttached("IsDirty", typeof(bool), typeof(WindowProperies), new PropertyMetadata(false));

	/// <summary>
	/// Returns the default false for a window that never had IsDirty set.
	/// </summary>
	public static bool GetIsDirty(Window target) => (bool)target.GetValue(IsDirtyProperty);

	public static void SetIsDirty(Window target, bool value) => target.SetValue(IsDirtyProperty, value);
}
