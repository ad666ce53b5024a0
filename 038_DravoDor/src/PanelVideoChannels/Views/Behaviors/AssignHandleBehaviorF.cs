/*
 * Sends the window handle of a hosted Windows Forms panel through a command, so native video
 * output can draw into that panel. Running the behavior sends the handle immediately and again
 * each time the host element raises Loaded.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using UtilsDisposables;
using UtilsWpf;
using static Loggers.Logger;
using WinForms = System.Windows.Forms;

namespace DravoDor.PanelVideoChannels.Views.Behaviors;

internal class AssignHandleBehaviorF : ReloadBehavior<WindowsFormsHost>
{
    public AssignHandleBehaviorF() : base() { }

    public static readonly DependencyProperty SetHwndCommandProperty = PropDpEx.Register(nameof(SetHwndCommand));
    public static readonly DependencyProperty HostProperty = PropDpEx.Register(nameof(Host));
    public static readonly DependencyProperty PanelProperty = PropDpEx.Register(nameof(Panel));

    public FrameworkElement? Host
    {
        get => (FrameworkElement?)GetValue(HostProperty);
        set => SetValue(HostProperty, value);
    }

    public ICommand? SetHwndCommand
    {
        get => (ICommand?)GetValue(SetHwndCommandProperty);
        set => SetValue(SetHwndCommandProperty, value);
    }

    public WinForms.Panel Panel
    {
        get => (WinForms.Panel)GetValue(PanelProperty);
        set => SetValue(PanelProperty, value);
    }
    protected override IDisposable RunAction()
    {
        var ret = new CompositeTrack();

        // The subscriber ignores the value it gets and reads Panel.Handle again, so Panel and
        // SetHwndCommand must be set beforehand; the returned track holds the subscription.
        AssociatedObject.ObserveLoaded()
            .Select(_ => (long)Panel.Handle, e => Log(e))
            .StartWith((long)Panel.Handle)
            .Subscribe(i => SetHwndCommand!.Execute((long)Panel.Handle), e => Log(e), ret);
        return ret;
    }

    private void Panel_HandleDestroyed(object? sender, EventArgs e)
    {

    }
}
