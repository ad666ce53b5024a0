/*
 * A templated control that exposes text, watermark, item, selection and command properties as
 * dependency properties for binding. The only logic in the class runs on Loaded: when LoadFocused
 * is true, it looks up the TextBox named PART_TEXT in the applied template and moves focus there.
 * All other properties are stored and returned without any processing here.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Loggers;
using UtilsWpf;
using System.Windows.Input;

namespace PanelDevices.AddCameraWizard.Views.Controls
{
    internal class FocusComboBox : Control
    {
        public static readonly DependencyProperty TextProperty = PropDpEx.Register(nameof(Text));

        public static readonly DependencyProperty WatermarkProperty = PropDpEx.Register(nameof(Watermark));

        public static readonly DependencyProperty ItemsProperty = PropDpEx.Register(nameof(Items));

        public static readonly DependencyProperty SelectedItemProperty = PropDpEx.Register(nameof(SelectedItem));

        public static readonly DependencyProperty ItemTemplateProperty = PropDpEx.Register(nameof(ItemTemplate));

        public static readonly DependencyProperty ListBoxItemContainerStyleProperty = PropDpEx.Register(nameof(ListBoxItemContainerStyle));
        public static readonly DependencyProperty EmptyWatermarkProperty = PropDpEx.Register(nameof(EmptyWatermark));
        public static readonly DependencyProperty NextFocusProperty = PropDpEx.Register(nameof(NextFocus));
        /// <summary>
        /// Registered with 10 as its default value.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = PropDpEx.Register<int>(nameof(Offset), 10);
        public static readonly DependencyProperty IsReadonlyProperty = PropDpEx.Register(nameof(IsReadonly));
        /// <summary>
        /// Typed as an observable command taking object, while SetTextCommand takes a string and
        /// KeyPressCommand is a plain ICommand.
        /// </summary>
        public static readonly DependencyProperty SelectItemCommandProperty = PropDpEx.Register(nameof(SelectItemCommand));

        public static readonly DependencyProperty SetTextCommandProperty = PropDpEx.Register(nameof(SetTextCommand));
        public static readonly DependencyProperty KeyPressCommandProperty = PropDpEx.Register(nameof(KeyPressCommand));
        public static readonly DependencyProperty LoadFocusedProperty = PropDpEx.Register(nameof(LoadFocused));
        public bool IsReadonly
        {
            get { return (bool)GetValue(IsReadonlyProperty); }
            set { SetValue(IsReadonlyProperty, value); }
        }

        public IObservableCommand<object> SelectItemCommand
        {
            get { return (IObservableCommand<object>)GetValue(SelectItemCommandProperty); }
            set { SetValue(SelectItemCommandProperty, value); }
        }

        public IObservableCommand<string> SetTextCommand
        {
            get { return (IObservableCommand<string>)GetValue(SetTextCommandProperty); }
            set { SetValue(SetTextCommandProperty, value); }
        }

        public ICommand KeyPressCommand
        {
            get { return (ICommand)GetValue(KeyPressCommandProperty); }
            set { SetValue(KeyPressCommandProperty, value); }
        }


        public double Offset
        {
            get { return (double)this.GetValue(OffsetProperty); }
            set { this.SetValue(OffsetProperty, value); }
        }

        public bool LoadFocused
        {
            get { return (bool)GetValue(LoadFocusedProperty); }
            set { SetValue(LoadFocusedProperty, value); }
        }

        public FrameworkElement NextFocus
        {
            get { return (FrameworkElement)GetValue(NextFocusProperty); }
            set { SetValue(NextFocusProperty, value); }
        }

        public string EmptyWatermark
        {
            get { return (string)GetValue(EmptyWatermarkProperty); }
            set { SetValue(EmptyWatermarkProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public ICollection Items
        {
            get
            {
                return (ICollection)GetValue(ItemsProperty);
            }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }



        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public Style ListBoxItemContainerStyle
        {
            get { return (Style)GetValue(ListBoxItemContainerStyleProperty); }
            set { SetValue(ListBoxItemContainerStyleProperty, value); }
        }

        public FocusComboBox()
        {
            Loaded += FocusComboBox_Loaded;
        }

        /// <summary>
        /// Runs on Loaded because the template has been applied by then, so FindName can resolve
        /// its parts. If PART_TEXT is missing or is not a TextBox, nothing happens apart from the
        /// debug log.
        /// </summary>
        private void FocusComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (LoadFocused)
            {
                "Load focused = true".LogDebug1();
                if (Template.FindName("PART_TEXT", this) is TextBox c)
                {
                    " UI element PART_TEXT founded".Log();
                    // Marks the box as the focused element in its own focus scope, and Focus then
                    // gives it keyboard focus.
                    FocusManager.SetFocusedElement(c, c);
                    c.Focus();
                }
            }
        }
    }
}
