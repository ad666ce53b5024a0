/*
 * Turns vertical mouse-wheel input on the attached ScrollViewer into horizontal scrolling and logs
 * any pipeline error.
 */
using System;
using System.Windows.Controls;
using Loggers;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Behaviors;

public class HorizontalMouseWheelScrollBehavior : ReloadBehavior<ScrollViewer>{
    protected override IDisposable RunAction() => AssociatedObject.ObserveMouseWheelPreview()
                                                                  .Subscribe(it => {
                                                                                         // Delta / 2 is integer division, so a wheel notch of
                                                                                         // +120 moves the offset 60 units left and -120 moves
                                                                                         // it 60 right. An odd delta rounds toward zero.
                                                                                         var targetPosition = AssociatedObject.HorizontalOffset - it.Delta / 2;
                                                                                         AssociatedObject.ScrollToHorizontalOffset(targetPosition);
                                                                                     },
                                                                             e => { LoggerEx.Log(e); });
}
