/*
 * Keeps one frozen ImageBrush per channel id, built from a bitmap scaled to a requested size.
 * Lookups for unknown ids pass Brushes.Transparent as the fallback.
 */
using System.Windows;
using System.Windows.Media;
using UtilsCommon;
using Ixnotro.Common.Types;
using System.Collections.Generic;
using Ixnotro.Common.Ui.Behaviors;
using System.Windows.Media.Imaging;

namespace Ixnotro.Common.Ui.Behaviors;


public class MediateColorManager : DependencyObject
{
    private readonly Dictionary<Id<ICoreChannelConfigModel>, Brush> _brushesMap = new Dictionary<Id<ICoreChannelConfigModel>, Brush>();

    public Brush GetForChannel(Id<ICoreChannelConfigModel> id) 
        => _brushesMap.Get(id, Brushes.Transparent);

    public void RemoveChannel(Id<ICoreChannelConfigModel> id)
    {
        // A null id is ignored before it reaches the dictionary, which does not accept null keys.
        if (id == null) return;
        if (_brushesMap.ContainsKey(id))
            _brushesMap.Remove(id);
    }

    public void SetForChannel(Id<ICoreChannelConfigModel> id, BitmapSource img, double width, double height) 
    {
        // The scale targets one twentieth of the requested size. For width 100 over an image 50
        // wide, 100 / (50 * 20) = 0.1, so the result is 5 wide.
        var transformedBitmap = new TransformedBitmap(
                                                      img,
                                                      new ScaleTransform(width / (img.Width * 20), height / (img.Height * 20)));
        transformedBitmap.Freeze();

        var brush = new ImageBrush(transformedBitmap);
        brush.Freeze();

        // An existing brush for the same id is replaced.
        _brushesMap[id] = brush;
    }
}
