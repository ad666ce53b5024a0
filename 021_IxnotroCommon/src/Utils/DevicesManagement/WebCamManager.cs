/*
 * Enumerates DirectShow video input devices and reports each one with the frame sizes its capture
 * pin offers. ObserveWebCams reruns the enumeration on a timer, and GetWebcam runs it once and
 * picks a device by its path. GetAllAvailableResolution opens a separate filter graph for each
 * device to read its media types. The sizes are kept only if they are 16:9 or 4:3, and are ordered
 * by width and then height, largest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DirectShowLib;
using UtilsDisposables;
using UtilsCommon;
using System.Runtime.InteropServices;
using Loggers;

namespace Ixnotro.Common.Utils.DevicesManagement
{
    public class WebCamManager
    {
        public IObservable<WebCamInfo[]> ObserveWebCams(TimeSpan time)
        {
            // StartWith makes the first list arrive at once instead of after the first interval.
            // Each tick enumerates the devices afresh.
            return Observable.Interval(time).StartWith(0L).Select(_ => GetWebCams());
        }

        private WebCamInfo[] GetWebCams()
        {
            // Devices are de-duplicated by DevicePath, which is the same value GetWebcam later
            // matches as the address.
            return DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice).Distinct(i => i.DevicePath, e => e.LogEx())
                .Select(
                    i => new WebCamInfo(i.Name, i.DevicePath, GetAllAvailableResolution(i)), e => e.LogEx()).ToArray();
        }

        public WebCamInfo GetWebcam(string address)
        {
            // Returns null when no current device has exactly this path.
            return GetWebCams().FirstOrDefault(i => i.Address == address);
        }

        /// <summary>
        /// Get max available resolutions by bitDepth
        /// </summary>
        public static Resolution[] GetAllAvailableResolution(DsDevice vidDev)
        {
            try
            {
                IBaseFilter capFilter = null;
                int max_bc = 0;

                // Get the graphbuilder object
                IFilterGraph2 m_FilterGraph = new FilterGraph() as IFilterGraph2;

                // add the video capture filter
                m_FilterGraph.AddSourceFilterForMoniker(vidDev.Mon, null, vidDev.Name, out capFilter);
                IPin pRaw = DsFindPin.ByCategory(capFilter, PinCategory.Capture, 0);

                VideoInfoHeader v = new VideoInfoHeader();

                List<string> result = new List<string>();

                IEnumMediaTypes mediaTypeEnum;
                pRaw.EnumMediaTypes(out mediaTypeEnum);

                AMMediaType[] mediaTypes = new AMMediaType[1];
                int res = 0;

                mediaTypeEnum.Next(1, mediaTypes, out res);

                // Each Next call fetches one media type into the single-slot array. The loop also
                // ends once that slot comes back null.
                while (res != 10 && mediaTypes[0] != null)
                {
                    // The same header object v is refilled on every pass from the current media
                    // type's format block.
                    Marshal.PtrToStructure(mediaTypes[0].formatPtr, v);
                    if (v.BmiHeader.Size != 0 && v.BmiHeader.BitCount != 0)
                    {
                        // Whenever a format has a higher bit count than any seen before, the sizes
                        // gathered so far are dropped. For example, 16-bit 320x240 followed by
                        // 24-bit 640x480 leaves only 640x480.
                        if (v.BmiHeader.BitCount > max_bc)
                        {
                            result.Clear(); //clear low resolution videos
                            max_bc = v.BmiHeader.BitCount;
                        }

                        result.Add(v.BmiHeader.Width + "x" + v.BmiHeader.Height);
                    }
                    // Each media type is freed before the next fetch reuses the slot.
                    DsUtils.FreeAMMediaType(mediaTypes[0]);
                    mediaTypeEnum.Next(1, mediaTypes, out res);
                }
                // ReleaseComObject throws on an object that is not a COM object, so only those are released.
                foreach (var o in new object[] { mediaTypeEnum, pRaw, capFilter, m_FilterGraph })
                    if (o != null && Marshal.IsComObject(o)) Marshal.ReleaseComObject(o);
                // The text is parsed back into numbers, and unparsable or non-positive sizes are
                // dropped. The rest are sorted by width descending and by height descending within
                // each width, so 640x480, 1280x720, 640x360 becomes 1280x720, 640x480, 640x360.
                return result.Distinct()
                    .Select(it => it.Split('x'))
                    .Where(it => it.Length == 2)
                    .Select(it =>
                    {
                        int.TryParse(it[0], out var width);
                        int.TryParse(it[1], out var height);
                        return new { width, height };
                    })
                    .Where(it => it.width > 0 && it.height > 0)
                    .GroupBy(it => it.width, (w, g) => new { width = w, group = g.OrderByDescending(ii => ii.height).ToArray() })
                    .OrderByDescending(it => it.width)
                    .SelectMany(it => it.@group)
                    .Select(it => new Resolution { Width = it.width, Height = it.height })
                    .Where(Filter)
                    .ToArray();
            }
            catch (Exception e)
            {
                // Any failure while building the graph or enumerating yields an empty list instead
                // of an exception.
                e.LogEx();
                return new Resolution[0];
            }
        }

        static bool Filter(Resolution res)
        {
            double width = res.Width;
            double height = res.Height;
            double aspect = width / height;
            // Uses exact double comparison. 1280/720 and 16/9 round to the same double, so
            // 1280x720 passes, while 1280x1024 (1.25) is dropped.
            return aspect == 16.0 / 9.0 || aspect == 4.0 / 3.0;
        }
    }
}
