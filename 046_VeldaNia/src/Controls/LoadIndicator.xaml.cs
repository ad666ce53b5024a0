/*
 * Code-behind for a user control exposing two double dependency properties, Diameter (default 50)
 * and EllipseWidth (default 10), both registered through the PropDpEx helper; the constructor only
 * loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace VeldaNia.Controls
{
    public partial class LoadIndicator : UserControl
    {
        public double Diameter
        {
            get { return (double)GetValue( DiameterProperty ); }
            set { SetValue( DiameterProperty, value ); }
        }

        public double EllipseWidth
        {
            get { return (double)GetValue( EllipseWidthProperty ); }
            set { SetValue( EllipseWidthProperty, value ); }
        }

        public static readonly DependencyProperty DiameterProperty = PropDpEx.Register<double>( "Diameter", 50.0 );
        public static readonly DependencyProperty EllipseWidthProperty = PropDpEx.Register<double>( "EllipseWidth", 10.0 );

        public LoadIndicator()
        {
            InitializeComponent();
        }
    }
}
