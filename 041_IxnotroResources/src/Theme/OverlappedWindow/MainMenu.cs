using System.Windows;

namespace Ixnotro.Resources.Theme.OverlappedWindow;

/// <summary>
/// メニューの添付プロパティ
/// </summary>
public class MainMenu
{
	/// <summary>
	/// アイコン用ブラシ
	/// </summary>
	public static readonly DependencyProperty IconBrushProperty =
		DependencyProperty.RegisterAttached("IconBrush", typeof(object), typeof(MainMenu));

	/// <summary>
	/// 内容
	/// </summary>
	public static readonly DependencyProperty MainMenuProperty =
		DependencyProperty.RegisterAttached("MainMenu", typeof(object), typeof(MainMenu));

	/// <summary>
	/// メニュースタイル
	/// </summary>
	public static readonly DependencyProperty MenuStyleProperty =
		DependencyProperty.RegisterAttached("MenuStyle", typeof(object), typeof(MainMenu));

	/// <summary>
	/// IconBrushを設定
	/// </summary>
	/// <param name="element">設定先エレメント</param>
	/// <param name="value">設定する値</param>
	public static void SetIconBrush(DependencyObject element, object value)
	{
		// No metadata is given, so the default is null, and the property is typed object, so any
		// value is accepted without checking.
		element.SetValue(IconBrushProperty, value);
	}

	/// <summary>
	/// IconBrushを取得
	/// </summary>
	/// <param name="element">取得対象のエレメント</param>
	public static object GetIconBrush(DependencyObject element)
	{
		// Returns null when IconBrush was never set on this element.
		return element.GetValue(IconBrushProperty);
	}

	/// <summary>
	/// MainMenuを設定
	/// </summary>
	/// <param name="element">設定先エレメント</param>
	/// <param name="value">設定する値</param>
	public static void SetMainMenu(DependencyObject element, object value)
	{
		// Content of any type is stored as is; a null element throws.
		element.SetValue(MainMenuProperty, value);
	}

	/// <summary>
	/// MainMenuを取得
	/// </summary>
	/// <param name="element">取得対象のエレメント</param>
	public static object GetMainMenu(DependencyObject element)
	{
		// Returns null when MainMenu was never set on this element.
		return element.GetValue(MainMenuProperty);
	}

	/// <summary>
	/// MenuStyleを設定
	/// </summary>
	/// <param name="element">設定先エレメント</param>
	/// <param name="value">設定する値</param>
	public static void SetMenuStyle(DependencyObject element, object value)
	{
		// Stored as object; no check is made that the value is a Style.
		element.SetValue(MenuStyleProperty, value);
	}

	/// <summary>
	/// MenuStyleを取得
	/// </summary>
	/// <param name="element">取得対象のエレメント</param>
	public static object GetMenuStyle(DependencyObject element)
	{
		// Returns null when MenuStyle was never set on this element.
		return element.GetValue(MenuStyleProperty);
	}
}
