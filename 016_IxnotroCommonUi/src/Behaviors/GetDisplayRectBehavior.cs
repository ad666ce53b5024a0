/*
 * Lays out an ImageHost element over the attached element by asking ImagePosition.Resize for an
 * output size and offset, based on ImgSource's size and the attached element's actual size. The
 * calculation runs once at the start and again on every ActualWidth or ActualHeight change. Each
 * pass writes Width, Height and Canvas.Left/Top on ImageHost, and errors are logged.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilsWpf;
using Loggers;

namespace Ixnotro.Common.Ui.Behaviors;

public class GetDisplayRectBehavior : ReloadBehavior<FrameworkElement> {

    public static readonly DependencyProperty ImgSourceProperty
        = PropDpEx.Register<ImageSource, GetDisplayRectBehavior>("ImgSource");
    public static readonly DependencyProperty ImageHostProperty
        = PropDpEx.Register<FrameworkElement, GetDisplayRectBehavior>("ImageHost");

    public ImageSource ImgSource {
        get => (ImageSource)GetValue(ImgSourceProperty);
        set => SetValue(ImgSourceProperty, value);
    }

    public FrameworkElement ImageHost {
        get => (FrameworkElement)GetValue(ImageHostProperty);
        set => SetValue(ImageHostProperty, value);
    }

    public GetDisplayRectBehavior() : base(ImgSourceProperty, ImageHostProperty) {}

    protected override IDisposable RunAction() {
        // StartWith(0) forces one layout pass as soon as the action runs. The emitted value itself
        // is ignored, since the handler reads the sizes directly.
        return AssociatedObject.FromDependencyProperty<double>(FrameworkElement.ActualWidthProperty)
                               .Merge(AssociatedObject.FromDependencyProperty<double>(FrameworkElement.ActualHeightProperty))
                               .StartWith(0)
                               .Subscribe(_ => {
                                              // All four sizes are truncated to int, so an
                                              // ActualWidth of 300.7 is passed as 300.
                                              var displayPosition = ImagePosition.Resize((int)ImgSource.Width, (int)ImgSource.Height, 
                                                                                          (int)AssociatedObject.ActualWidth, (int)AssociatedObject.ActualHeight);
                                              ImageHost.Width  = displayPosition.outputWidth;
                                              ImageHost.Height = displayPosition.outputHeight;
                                              
                                              // Canvas.Left and Canvas.Top only position ImageHost
                                              // when its layout parent is a Canvas.
                                              Canvas.SetLeft(ImageHost, displayPosition.outputX);
                                              Canvas.SetTop(ImageHost, displayPosition.outputY);
                                          },
                                          e => { LoggerEx.Log(e); });
    }
}
