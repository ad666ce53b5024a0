/*
 * Keeps a HeaderBodyItem's PrefferedWidth equal to the ActualWidth of a separate Host element.
 * RunAction subscribes to size changes of Host and returns the CompositeTrack holding that
 * subscription, so disposing it stops the updates.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using PanelDevices.Views.Controls;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace PanelDevices.Views.Behaviors
{
    public class ActualSizeChangedBehavior: ReloadBehavior<HeaderBodyItem>
    {
        public static readonly DependencyProperty HostProperty = PropDpEx.Register<FrameworkElement, ActualSizeChangedBehavior>();
        public FrameworkElement Host
        {
            get => (FrameworkElement) GetValue(HostProperty);
            set => SetValue(HostProperty, value);
        }

        [ExcludeFromCodeCoverage]
        public ActualSizeChangedBehavior() : base(HostProperty)
        {
        }

        protected override IDisposable? RunAction()
        {
            var disposables = new CompositeTrack();
            // StartWith adds one signal at subscription time, so the current width is copied at
            // once instead of waiting for the first resize; stream errors go to the log.
            SafeEx.Subscribe(Host.ObserveSizeChanged().Select(_ => Unit.Default).StartWith(Unit.Default),
                _ => { AssociatedObject.PrefferedWidth = Host.ActualWidth; },
                e => LoggerEx.Log(e),
                disposables);
            return disposables;
        }
    }
}
