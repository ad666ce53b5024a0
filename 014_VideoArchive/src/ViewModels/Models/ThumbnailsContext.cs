using System.Windows;
using UtilsWpf;

namespace VideoArchive.ViewModels.Models
{
    /// <summary>
    /// Scroll state of a thumbnail row: Delta is the row's shift, zero or negative, changed by
    /// the mouse wheel.
    /// </summary>
    internal class ThumbnailsContext : DependencyObject
    {
        public static readonly DependencyProperty DeltaProperty = PropDpEx.Register<double>("Delta", 0d);

        public double Delta
        {
            get => (double) GetValue(DeltaProperty);
            set => SetValue(DeltaProperty, value);
        }
    }
}
