/*
 * Attaches like the other behaviors but does nothing, returning an empty track.
 */
using System;
using System.Windows;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Behaviors
{
    public class DummyBehavior : ReloadBehavior<FrameworkElement>
    {
        protected override IDisposable RunAction()
        {
            CompositeTrack disp = new CompositeTrack();

            return disp;
        }
    }
}
