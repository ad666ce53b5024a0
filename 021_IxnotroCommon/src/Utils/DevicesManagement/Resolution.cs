/*
 * Models a width-by-height video size with value equality, plus helpers that pick the closest size
 * from a list and a webcam record that holds such sizes. The Nearest methods score each candidate
 * by absolute distance and take the first after a stable sort. Ties therefore go to the earliest
 * array element.
 */
using System;
using System.Linq;

namespace Ixnotro.Common.Utils.DevicesManagement
{
    public class Resolution
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public Resolution() { }
        public Resolution(int width, int height) { Width = width; Height = height; }

        public override string ToString()
        {
            return String.Format("{0}x{1}", Width, Height);
        }

        /// <summary>
        /// Nearest size to 640x480
        /// </summary>
        public static Resolution NearestTo480p(Resolution[] resolutions)
        {
            if (resolutions == null || resolutions.Length == 0)
            {
                return null;
            }
            // first find the way closest to 480p
            var arrHeight =
                resolutions.Select(i => new { resolution = i, dist = Math.Abs(i.Height - 480) }).OrderBy(i => i.dist);
            // Works in two passes: first it fixes the height nearest 480, then it picks the width
            // nearest 640 among sizes with that height. For example, [1280x720, 800x600, 320x480,
            // 640x480] fixes height 480 and returns 640x480.
            int? h = arrHeight.FirstOrDefault()?.resolution.Height;
            // then the way closest to 640p
            var result =
                resolutions.Where(i => i.Height == h)
                    .Select(i => new { resolution = i, dist = Math.Abs(i.Width - 640) })
                    .OrderBy(i => i.dist);

            return result.FirstOrDefault()?.resolution;
        }

        /// <summary>
        /// Finds resolution with width that is nearest to given one.
        /// </summary>
        public static Resolution NearestToWidth(Resolution[] resolutions, int width)
        {
            // A null array returns null through the null-conditional chain, and an empty array
            // returns null from FirstOrDefault.
            var result = resolutions?.Select(i => new { resolution = i, dist = Math.Abs(i.Width - width) }).OrderBy(i => i.dist);
            return result?.FirstOrDefault()?.resolution;
        }

        /// <summary>
        /// Finds resolution with height that is nearest to given one.
        /// </summary>
        public static Resolution NearestToHeight(Resolution[] resolutions, int height)
        {
            var result = resolutions?.Select(i => new { resolution = i, dist = Math.Abs(i.Height - height) }).OrderBy(i => i.dist);
            return result?.FirstOrDefault()?.resolution;
        }

        public static bool operator ==(Resolution obj1, Resolution obj2)
        {
            // Two nulls are equal through the reference check and a single null is unequal. Equals
            // is reached only after both null checks, so it never gets a null receiver.
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            if (obj1 is null)
            {
                return false;
            }
            if (obj2 is null)
            {
                return false;
            }
            return obj1.Equals(obj2);
        }
        public static bool operator !=(Resolution obj1, Resolution obj2)
        {
            return !(obj1 == obj2);
        }

        public override bool Equals(object obj)
        {
            Resolution res = obj as Resolution;
            return res != null && res.Width == Width && res.Height == Height;
        }

        public override int GetHashCode()
        {
            // Hashes the "WxH" text, so sizes that are Equal also get equal hashes.
            return this.ToString().GetHashCode();
        }
    }

    public class WebCamInfo
    {
        public Resolution[] AvailableResolutions { get; }
        public string Name { get; }
        public string Address { get; }
        public WebCamInfo(string name, string address, Resolution[] resolutions)
        {
            this.Name = name;
            this.Address = address;
            // Copies the array, so later changes to the caller's array do not reach this object. A
            // null array throws ArgumentNullException.
            this.AvailableResolutions = resolutions.ToArray();
        }
    }
}
