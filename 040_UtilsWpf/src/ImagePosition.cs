/*
 * Computes a letterbox fit: the largest rectangle with the source's aspect ratio that fits inside
 * the destination, centred, in integer pixels with truncating division.
 */
namespace UtilsWpf {
    public static class ImagePosition {
        public static OutPosition Resize(int sourceWidth, int sourceHeight, int destWidth, int destHeight) {
            OutPosition res = new();

            // Only a 0×0 source is special-cased; it gives a zero-size box at the centre of the
            // destination.
            if( sourceWidth == 0 && sourceHeight == 0 ) {
                res.outputWidth = 0;
                res.outputHeight = 0;
                res.outputX = destWidth / 2;
                res.outputY = destHeight / 2;
            } else if( destWidth * sourceHeight > destHeight * sourceWidth ) {
                // The destination is relatively wider than the source, so the height fills and the
                // width scales. For example, a 400×300 source in an 800×300 destination gives 400
                // wide at x = 200.
                res.outputWidth = sourceWidth * destHeight / sourceHeight;
                res.outputHeight = destHeight;
                res.outputX = (destWidth - res.outputWidth) / 2;
                res.outputY = 0;
            } else {
                // Otherwise, including equal ratios, the width fills. For example, a 400×300
                // source in a 400×600 destination gives 300 high at y = 150.
                res.outputWidth = destWidth;
                res.outputHeight = sourceHeight * destWidth / sourceWidth;
                res.outputX = 0;
                res.outputY = (destHeight - res.outputHeight) / 2;
            }

            return res;
        }

        public struct OutPosition {
            public int outputWidth;
            public int outputHeight;
            public int outputX;
            public int outputY;

            /// <summary>
            /// A field-by-field overload; object.Equals and GetHashCode are not overridden.
            /// </summary>
            public bool Equals(OutPosition second) {
                return outputWidth == second.outputWidth && outputHeight == second.outputHeight && outputX == second.outputX && outputY == second.outputY;
            }
        }
    }
}
