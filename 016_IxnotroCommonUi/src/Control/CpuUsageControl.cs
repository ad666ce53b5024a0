/*
 * Exposes CPU-usage data and line styling as dependency properties registered through
 * PropDpEx.Register. The control draws nothing itself and has no members beyond these properties,
 * so how the values appear is left to whatever template or style targets it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixnotro.Common.Ui.Interfaces;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control
{
    public class CpuUsageControl : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty StrokeThicknessProperty =
            PropDpEx.Register<double, CpuUsageControl>(nameof(StrokeThickness));

        public static readonly DependencyProperty StrokeProperty = PropDpEx.Register<Brush, CpuUsageControl>(nameof(Stroke));
        /// <summary>
        /// CPU is a plain int; nothing here limits its range or relates it to the entries in
        /// CpuUsages.
        /// </summary>
        public static readonly DependencyProperty CPUProperty = PropDpEx.Register<int, CpuUsageControl>(nameof(CPU));

        /// <summary>
        /// The collection type is FastObservableCollection&lt;int&gt;, so a template can bind
        /// directly to its change notifications instead of a copied list.
        /// </summary>
        public static readonly DependencyProperty CpuUsagesProperty =
            PropDpEx.Register<FastObservableCollection<int>, CpuUsageControl>(nameof(CpuUsages));

        public FastObservableCollection<int> CpuUsages
        {
            get => (FastObservableCollection<int>)GetValue(CpuUsagesProperty);
            set => SetValue(CpuUsagesProperty, value);
        }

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

        public int CPU
        {
            get => (int)GetValue(CPUProperty);
            set => SetValue(CPUProperty, value);
        }
    }
}
