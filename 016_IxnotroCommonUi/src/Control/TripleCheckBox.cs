/*
 * Carries three-state check data as dependency properties: a nullable bool for checked, unchecked
 * or indeterminate, a brush for the mark, and a command. Nothing here toggles IsChecked or calls
 * Command, so a template or bindings must do both.
 */
using System.Windows.Input;
using System.Windows.Media;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control
{
    public class TripleCheckBox : System.Windows.Controls.Control
    {
        public static readonly System.Windows.DependencyProperty CheckBrushProperty =
            PropDpEx.Register<Brush, TripleCheckBox>(nameof(CheckBrush));

        public static readonly System.Windows.DependencyProperty IsCheckedProperty =
            PropDpEx.Register<bool?, TripleCheckBox>(nameof(IsChecked));

        public static readonly System.Windows.DependencyProperty CommandProperty =
            PropDpEx.Register<ICommand, TripleCheckBox>(nameof(Command));

        public Brush CheckBrush
        {
            get => (Brush)GetValue(CheckBrushProperty);
            set => SetValue(CheckBrushProperty, value);
        }


        /// <summary>
        /// A null value is the third state, alongside true and false.
        /// </summary>
        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
