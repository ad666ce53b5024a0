/*
 * Attaches to any FrameworkElement and does nothing: RunAction does no work and returns an empty
 * disposable.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using UtilsWpf;

namespace Ixnotro.Resources.Theme.Controls.Behaviors
{
    internal class TstBehavior : ReloadBehavior<FrameworkElement>
    {
        protected override IDisposable? RunAction()
        {
            return Disposable.Empty;
        }
    }
}
