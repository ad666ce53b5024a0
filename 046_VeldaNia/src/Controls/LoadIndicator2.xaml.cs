/*
 * Code-behind for a user control with one dependency property, Fill, a Brush that defaults to
 * white; the constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VeldaNia.Controls
{
    public partial class LoadIndicator2 : UserControl
    {
        public Brush Fill
        {
            get { return (Brush)GetValue( FillProperty ); }
            set { SetValue( FillProperty, value ); }
        }

        /// <summary>
        /// Registered with LoadIndicator2 as owner, so each instance shows the white default until
        /// Fill is set.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register(
                             "Fill", typeof( Brush ), typeof( LoadIndicator2 ),
                             new PropertyMetadata( Brushes.White ) );

        public LoadIndicator2()
        {
            InitializeComponent();
        }
    }
}
