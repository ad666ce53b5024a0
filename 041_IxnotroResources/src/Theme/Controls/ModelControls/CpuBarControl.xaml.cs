/*
 * Control exposing StrokeThickness, Stroke and Value as dependency properties registered through
 * PropDpEx. Its visuals are loaded from the paired XAML by InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilsWpf;

namespace Ixnotro.Resources.Theme.Controls.ModelControls;

internal partial class CpuBarControl : Control
{
	public CpuBarControl()
	{
		InitializeComponent();
	}

	public static readonly DependencyProperty StrokeThicknessProperty =
		PropDpEx.Register(nameof(StrokeThickness));

	public static readonly DependencyProperty StrokeProperty =
		PropDpEx.Register(nameof(Stroke));

	public static readonly DependencyProperty ValueProperty =
		PropDpEx.Register(nameof(Value));

	public double StrokeThickness
	{
		get => (double)GetValue(StrokeThicknessProperty);
		set => SetValue(StrokeThicknessProperty, value);
	}

	public Brush Stroke
	{
		get => (Brush)GetValue(StrokeProperty);
		set => SetValue(StrokeProperty, value);
	}

	/// <summary>
	/// The getter casts the stored object to int, so whatever is bound here must be held as an int.
	/// </summary>
	public int Value
	{
		get => (int)GetValue(ValueProperty);
		set => SetValue(ValueProperty, value);
	}
}
