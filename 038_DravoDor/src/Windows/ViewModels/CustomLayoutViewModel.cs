using System.Windows;
using Ixnotro.Common.Types;
using UtilsWpf;

namespace DravoDor.Windows.ViewModels
{
    /// <summary>
    /// The stored custom rows-by-columns grid, shown by the menu's custom layout item.
    /// </summary>
    public class CustomLayoutViewModel : DependencyObject
    {
        public static readonly DependencyProperty LayoutProperty = PropDpEx.Register("Layout");

        public LayoutInf Layout
        {
            get => (LayoutInf) GetValue(LayoutProperty);
            set => SetValue(LayoutProperty, value);
        }
    }
}
