/*
 * Base for a named recording option: subclasses assign the availability stream, and IsSelected is
 * a dependency property so WPF bindings on it see changes.
 */
using System;
using System.Windows;
using UtilsWpf;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal abstract class BaseRecordingState : DependencyObject
    {
        public string Name { get; }
        public IObservable<bool> IsAvailable { get; protected set; }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty IsSelectedProperty = PropDpEx.Register("IsSelected");

        protected BaseRecordingState(string name)
        {
            Name = name;
        }
    }
}
