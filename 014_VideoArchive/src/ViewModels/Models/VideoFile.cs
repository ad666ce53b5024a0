using System.Windows;
using UtilsWpf;

namespace VideoArchive.ViewModels.Models
{
    /// <summary>
    /// One recording shown as a thumbnail; Loading stays true until its thumbnail is read, and
    /// the width follows the row height at the thumbnail's aspect ratio.
    /// </summary>
    internal class VideoFile : DependencyObject
    {
        public static readonly DependencyProperty LoadingProperty = PropDpEx.Register<bool>("Loading", true);
        public static readonly DependencyProperty WidthProperty = PropDpEx.Register<double>("Width", 0d);
        public static readonly DependencyProperty HeightProperty = PropDpEx.Register<double>("Height", 0d);

        private double _aspect = 16d / 9d;

        public VideoFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public bool Loading
        {
            get => (bool) GetValue(LoadingProperty);
            set => SetValue(LoadingProperty, value);
        }

        public double Width
        {
            get => (double) GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public double Height
        {
            get => (double) GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public void SetAspect(double aspect)
        {
            _aspect = aspect;
            Width = Height * _aspect;
        }

        public void SetHeight(double height)
        {
            Height = height;
            Width = Height * _aspect;
        }
    }
}
