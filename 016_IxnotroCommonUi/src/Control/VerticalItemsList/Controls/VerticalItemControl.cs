/*
 * Shows a snapshot image for one list item. Once the control is loaded and has a data context, it
 * waits until DataDir and EventName are both non-blank. It then keeps calling LoadSnapshot through
 * ObservableExt.Continue, with 70 ms timings, until a jpg decodes. The image becomes Full. If the
 * data context is an IListItem with a positive Frame, Thumb becomes a crop around that frame, and
 * a rectangle and a connector shape are drawn on the template's "Annotation" canvas. All
 * subscriptions live in one CompositeTrack held in _runDispose, which is rebuilt on each
 * data-context change and disposed on unload.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Behaviors;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWinApi;
using UtilsWpf;
using Path = System.Windows.Shapes.Path;

namespace Ixnotro.Common.Ui.Control.VerticalItemsList.Controls;

public class VerticalItemControl : System.Windows.Controls.Control
{
    private static int                        _counter;
    /// <summary>
    /// PositionX and PositionY are written only through SetPos; nothing in this control reads them.
    /// </summary>
    public         double                     PositionX { get; private set; }
    public         double                     PositionY { get; private set; }
    public static readonly DependencyProperty ChannelNameProperty   = PropDpEx.Register(nameof(ChannelName));
    public static readonly DependencyProperty EventNameProperty     = PropDpEx.Register(nameof(EventName));
    public static readonly DependencyProperty DataDirProperty       = PropDpEx.Register(nameof(DataDir));
    public static readonly DependencyProperty MediateColorProperty  = PropDpEx.Register(nameof(MediateColor));
    public static readonly DependencyProperty ChannelIdProperty     = PropDpEx.Register(nameof(ChannelId));
    public static readonly DependencyProperty BorderProperty        = PropDpEx.Register(nameof(Border));
    public static readonly DependencyProperty SelectedProperty      = PropDpEx.Register(nameof(Selected));
    public static readonly  DependencyProperty ThumbProperty         = PropDpEx.Register(nameof(Thumb));
    public static readonly  DependencyProperty FullProperty          = PropDpEx.Register(nameof(Full));

    /// <summary>
    /// Called with the current DataContext on mouse-up; the null-conditional invoke lets the
    /// callback be null.
    /// </summary>
    private readonly Action<object> _onSelect;

    public Brush Border
    {
        get => (Brush)GetValue(BorderProperty);
        set => SetValue(BorderProperty, value);
    }

    public bool Selected
    {
        get => (bool)GetValue(SelectedProperty);
        set => SetValue(SelectedProperty, value);
    }

    /// <summary>
    /// DataContextChanged is not wired here; it is attached only between Loaded and Unloaded.
    /// </summary>
    public VerticalItemControl(Action<object> onSelect)
    {
        _counter++;
        _onSelect =  onSelect;

        Loaded += VerticalItemControl_Loaded;
        Unloaded += VerticalItemControl_Unloaded;
    }

    private void VerticalItemControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribing before Clear stops a data-context change on a detached control from
        // starting a new load.
        DataContextChanged -= VerticalItemControl_DataContextChanged;
        Clear();
    }

    private void VerticalItemControl_Loaded(object sender, RoutedEventArgs arg)
    {
        // The template is applied by the time Loaded fires, so the lookup is done here and the
        // canvas is cached once; if no Canvas named "Annotation" exists, _annotate stays null.
        if (_annotate == null) _annotate = Template.FindName("Annotation", this) as Canvas;

        DataContextChanged += VerticalItemControl_DataContextChanged;

        // A DataContext set before Loaded raises no change event while subscribed, so the handler
        // is invoked directly; its arguments are ignored.
        if (DataContext != null)
        {
            VerticalItemControl_DataContextChanged(null, default);
        }
    }

    /// <summary>
    /// Disposing the run stops any pending snapshot polling. Shapes are hidden rather than removed
    /// so DrawContent can reuse them, and the border returns to transparent until a crop succeeds.
    /// </summary>
    private void Clear()
    {
        _runDispose?.Dispose();
        _runDispose = null;
        _annotate?.Children.OfType<Shape>().ForEach(i => i.Visibility = Visibility.Hidden, e => e.Log());
        BorderBrush = Brushes.Transparent;
    }

    private void VerticalItemControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs a)
    {
        try
        {
            // Each new data context discards the previous run before starting another; exceptions
            // are logged, not rethrown.
            Clear();
            _runDispose = Run();
        }
        catch (Exception e)
        {
            e.Log();
        }
    }

    public string ChannelName
    {
        get => (string)GetValue(ChannelNameProperty);
        set => SetValue(ChannelNameProperty, value);
    }

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    public string DataDir
    {
        get => (string)GetValue(DataDirProperty);
        set => SetValue(DataDirProperty, value);
    }

    public Id<ICoreChannelConfigModel> ChannelId
    {
        get => (Id<ICoreChannelConfigModel>)GetValue(ChannelIdProperty);
        set => SetValue(ChannelIdProperty, value);
    }

    public MediateColorManager MediateColor
    {
        get => (MediateColorManager)GetValue(MediateColorProperty);
        set => SetValue(MediateColorProperty, value);
    }


    public BitmapSource Thumb
    {
        get => (BitmapSource)GetValue(ThumbProperty);
        set => SetValue(ThumbProperty, value);
    }



    public BitmapSource Full
    {
        get => (BitmapSource)GetValue(FullProperty);
        set => SetValue(FullProperty, value);
    }


    public void SetPos(double x, double y)
    {
        PositionX = x;
        PositionY = y;
    }

    private const string SnapshotExtension = "jpg";

    private IDisposable _runDispose;
    private Canvas _annotate;

    /// <summary>
    /// Full and Thumb are cleared first so the previous item's image does not stay visible while
    /// the new snapshot is being polled.
    /// </summary>
    private IDisposable Run()
    {
        CompositeTrack disp = new CompositeTrack();
        SetValue(FullProperty, null);
        SetValue(ThumbProperty, null);

        this.ObserveMouseUp().Subscribe(a => { _onSelect?.Invoke(DataContext); }, e => e.Log(), disp);

        // StartWith feeds in the current values, blanks are filtered out, and CombineLatest waits
        // for both. Take(1) means only the first complete pair is used; later changes are picked
        // up only after the next data-context change. Results are marshalled to the context
        // captured on the calling thread.
        this.FromDependencyProperty<string>(DataDirProperty).StartWith(DataDir).Where(i => !string.IsNullOrWhiteSpace(i))
            .CombineLatest(
                this.FromDependencyProperty<string>(EventNameProperty).StartWith(EventName).Where(i => !string.IsNullOrWhiteSpace(i)),
                (dir, ev) => new { DataDir = dir, EventName = ev })
            .ObserveOnSafe(SynchronizationContext.Current).Take(1).Subscribe(it =>
            {
                // Nesting the polling subscription in disp lets disposal of the run also stop
                // polling.
                CompositeTrack disp1 = disp.AddNew(new CompositeTrack());
                // LoadSnapshot returns null while the file is missing or unreadable, so the null
                // filter plus Take(1) keep retrying until the first decoded image. It is then
                // handed to DrawContent on the captured context.
                ObservableExt.Continue(TimeSpan.FromMilliseconds(70), TimeSpan.FromMilliseconds(70), () => LoadSnapshot(it.DataDir, it.EventName))
                    .Where(i => i != null).Take(1)
                    .ObserveOnSafe(SynchronizationContext.Current)
                    .Subscribe(DrawContent, e => Logger.Log(e), disp1);
            }, e => e.Log(), disp);

        return disp;
    }

    private BitmapSource LoadSnapshot(string dir, string name)
    {
        // For dir "d" and name "e" the path is "d" combined with "e.jpg".
        string path = System.IO.Path.Combine(dir, name + "."+SnapshotExtension);
        if (!File.Exists(path)) return null;
        try
        {
            using FileStream fs = File.OpenRead(path);
            // The pixels are copied into a WriteableBitmap while the stream is still open.
            // Freezing it lets the frozen bitmap be passed across threads. Any decode failure,
            // such as a partly written file, returns null so polling retries.
            var source = new JpegBitmapDecoder(fs, BitmapCreateOptions.None, BitmapCacheOption.None).Frames[0];

            WriteableBitmap res = new WriteableBitmap(source);
            res.Freeze();
            return res;
        }
        catch
        {
            return null;
        }
    }

    private void DrawContent(BitmapSource img)
    {
        SetValue(FullProperty, img);

        if (Full != null && DataContext!=null)
        {
            // Frame values are fractions of the image size, as the multiplications by pixel width
            // and height show; zero or negative sizes skip cropping and use the whole image as
            // Thumb.
            if (DataContext is IListItem frame && frame.Frame.Width > 0d && frame.Frame.Height > 0d)
            {
                // Example: for a 1000x500 image, asp is 2. A frame of X 0.4, Y 0.2, W 0.1, H 0.4
                // gives rx 400, ry 100, rw 100 and rh 200.
                double w    = Full.PixelWidth;
                double h    = Full.PixelHeight;
                double asp  = w/h;
                double rw   = frame.Frame.Width*w;
                double rh   = frame.Frame.Height*h;
                double rx   = frame.Frame.X*w;
                double ry   = frame.Frame.Y*h;

                double y = ry;
                double ww = rw;
                double x = rx;
                double hh = rh;
                // A frame narrower than tall keeps its pixel height and widens to the image aspect
                // around its centre. In the example, frameX is 450, ww is min(400, 1000) = 400 and
                // x is 250, giving a 400x200 crop. x is then clamped so the crop stays inside the
                // image.
                if (frame.Frame.Width < frame.Frame.Height)
                {
                    double frameX = rx + rw / 2d;
                    ww = Math.Min(rh*asp, w);
                    x = frameX - (ww/2d);
                    x = Math.Max(0d, x);
                    if (x + ww > w)
                    {
                        x = w - ww;
                    }
                }
                else
                {
                    // Otherwise the frame keeps its pixel width and the crop height is derived
                    // from the aspect. For W 0.5, H 0.1 on the same image, hh is min(250, 500) =
                    // 250, centred on the frame and clamped to [0, h - hh].
                    double frameY = ry + rh / 2d;
                    hh = Math.Min(rw / asp, h);
                    y = frameY - (hh / 2d);
                    y = Math.Max(0d, y);
                    if (y + hh > h)
                    {
                        y = h - hh;
                    }
                }

                try
                {
                    if (_annotate != null)
                    {
                        try
                        {
                            // Coordinates are truncated to whole pixels. If CroppedBitmap throws,
                            // the inner catch makes the whole image the Thumb.
                            var bmp = new CroppedBitmap(Full, new Int32Rect((int)x,(int)y, (int)(ww), (int)(hh)));
                            bmp.Freeze();

                            Rectangle border = _annotate.Children.OfType<Rectangle>().FirstOrDefault();
                            if (border == null)
                            {
                                border = new Rectangle() { Stroke = Brushes.Yellow, StrokeThickness = 2 };
                                _annotate.Children.Add(border);
                            }
                            else border.Visibility = Visibility.Visible;

                            // aw and ah convert image pixels to canvas units. The rectangle marks
                            // the frame itself, not the widened crop.
                            double aw = _annotate.ActualWidth / w;
                            double ah = _annotate.ActualHeight / h;

                            border.SetValue(Canvas.LeftProperty, ((double)rx)*aw);
                            border.SetValue(Canvas.TopProperty, ((double)ry)*ah);
                            border.Height = (double)(rh)*ah;
                            border.Width = (double)(rw)*aw;


                            // The figure starts at the middle of the frame's right edge and curves
                            // to the canvas's top-right corner. Unstroked lines then run down the
                            // right edge to the bottom-right corner, and a second curve returns to
                            // the start, making a filled wedge from the frame to the right side.
                            PathFigure pf = new PathFigure() { IsFilled = true };
                            {
                                var p0 = new System.Windows.Point((rx + rw)*aw,(ry + rh/2d)*ah);
                                var p1 = new System.Windows.Point(_annotate.ActualWidth,(ry + rh/2d)*ah);
                                var p2 = new System.Windows.Point(_annotate.ActualWidth, 0.0d);
                                var p3 = new System.Windows.Point(_annotate.ActualWidth, _annotate.ActualHeight);

                                var s0 = new BezierSegment(p0,p1,p2, true);
                                var s1 = new BezierSegment(p3,p1,p0, true);
                                var s2 = new LineSegment(p2, false);
                                var s3 = new LineSegment(p3, false);

                                s0.Freeze();
                                s1.Freeze();
                                s2.Freeze();
                                s3.Freeze();

                                pf.StartPoint = p0;
                                pf.Segments.Add(s0);
                                pf.Segments.Add(s2);
                                pf.Segments.Add(s3);
                                pf.Segments.Add(s1);
                            }
                            pf.Freeze();
                            PathGeometry pg = new PathGeometry(new PathFigure[] { pf },FillRule.EvenOdd, LayoutTransform);
                            pg.Freeze();

                            // The negative X factor mirrors the crop horizontally and both factors
                            // shrink it to one fifth before it becomes the wedge's fill.
                            ScaleTransform scaleTransform = new ScaleTransform(-0.2,0.2);
                            scaleTransform.Freeze();

                            TransformedBitmap tb = new TransformedBitmap(bmp, scaleTransform);
                            tb.Freeze();
                            ImageBrush brush = new ImageBrush(tb);
                            brush.Freeze();

                            // As with the rectangle, the first Path on the canvas is reused on
                            // later loads instead of adding another.
                            Path arrow = _annotate.Children.OfType<Path>().FirstOrDefault();
                            if (arrow == null)
                            {
                                arrow = new Path() { Stroke = new LinearGradientBrush(Colors.Yellow, Colors.Green, 0D), StrokeThickness = 2 };
                                _annotate.Children.Add(arrow);
                            }
                            else arrow.Visibility = Visibility.Visible;

                            arrow.Fill = brush;
                            arrow.Data = pg;

                            // A successful crop becomes the Thumb, and the green border
                            // distinguishes it from the transparent state Clear sets.
                            SetValue(ThumbProperty, bmp);

                            BorderBrush = Brushes.Green;
                        }
                        catch
                        {
                            SetValue(ThumbProperty, img);
                        }
                    }
                }
                catch (Exception e)
                {
                    e.LogDebug1();
                }
            }
            else
            {
                SetValue(ThumbProperty, img);
            }

            // Runs after either Thumb branch and passes the full image and the control's current
            // rendered size for this channel.
            if (MediateColor != null && ChannelId != null && Full!=null)
            {
                MediateColor.SetForChannel(ChannelId, Full, ActualWidth, ActualHeight);
            }
        }
        else
        {
            // Reached when DataContext is null at draw time; both images are cleared so nothing
            // stale is shown.
            Console.WriteLine("Full = null");
            SetValue(FullProperty, null);
            SetValue(ThumbProperty, null);
        }
    }
}
