/*
 * Pairs a required Uri with an optional IsBroken flag and compares instances by the Uri alone.
 */
using System;

namespace Garlebex.NetworkUtilities
{
    /// <summary>
    /// Determines if camera is broken 
    /// </summary>
    public class UriInfo
    {
        public readonly Uri Uri;
        public readonly bool? IsBroken;

        public UriInfo(Uri uri, bool? isBroken)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            Uri = uri;
            IsBroken = isBroken;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The exact type match means a subclass instance never equals a base instance.
            // IsBroken is ignored, so two entries for the same Uri are equal whatever their flag,
            // and GetHashCode agrees with that.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            var uriInfo = (UriInfo) obj;
            return Uri.Equals(uriInfo.Uri);
        }

        public override int GetHashCode()
        {
            return Uri.GetHashCode();
        }
    }
}
