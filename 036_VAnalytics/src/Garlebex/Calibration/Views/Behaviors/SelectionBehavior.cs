/*
 * Scrolls the attached element into view whenever its Selected flag is true, including the value
 * it holds when the action runs; the subscription lives in the returned disposable.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using UtilsDisposables;
using UtilsWpf;

namespace Garlebex.Calibration.Views.Behaviors
{
  internal class SelectionBehavior : ReloadBehavior<FrameworkElement>
  {
    public static readonly DependencyProperty SelectedProperty = PropDpEx.Register("Selected");

    public SelectionBehavior() : base(SelectedProperty)
    {
    }

    public bool Selected
    {
      get => (bool)GetValue(SelectedProperty);
      set => SetValue(SelectedProperty, value);
    }

    protected override IDisposable RunAction()
    {
      var disposable = new CompositeTrack();

      // StartWith emits the current value first, so an element already selected is brought into
      // view at once; Where drops false, so deselecting does nothing.
      FrameworkElementEx.FromDependencyProperty<bool>(this, SelectedProperty).StartWith(Selected)
        .Where(x => x).Subscribe(i => { AssociatedObject.BringIntoView(); },
          e => Loggers.LoggerEx.Log(e), disposable);

      return disposable;
    }
  }
}
