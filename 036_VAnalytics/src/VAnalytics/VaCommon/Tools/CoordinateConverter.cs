using System;
using System.Drawing;

namespace VAnalytics.VaCommon.Tools
{
    /// <summary>
    /// This class helps to convert coordinates from frame to screen and vise versa
    /// </summary>
    public class CoordinateConverter
    {
        /// <summary>
        /// Diagonal of the screen in pixels
        /// </summary>
        private double _screenDiagonal;

        /// <summary>
        /// Diagonal of the screen in pixels
        /// </summary>
        public double ScreenDiagonal => _screenDiagonal;

        /// <summary>
        /// Diagonal of the frame in pixels
        /// </summary>
        private double _frameDiagonal;

        /// <summary>
        /// Diagonal of the frame in pixels
        /// </summary>
        public double FrameDiagonal => _frameDiagonal;

        /// <summary>
        /// Overlay shift relative left-top screen corner
        /// </summary>
        private Point _leftTop;

        /// <summary>
        /// Overlay shift relative left-top screen corner
        /// </summary>
        public Point LeftTop { get => _leftTop; set => _leftTop = value; }

        /// <summary>
        /// Screen rectangle containing the frame rectangle
        /// </summary>
        private Size _screenSize;

        /// <summary>
        /// Screen rectangle containing the frame rectangle
        /// </summary>
        public Size ScreenSize
        {
            get => _screenSize;
            set
            {
                _screenSize = value;
                // The diagonal is recomputed on every set, so length scaling always matches the
                // current size. For example, 1920x1080 gives about 2202.9.
                _screenDiagonal = Math.Sqrt(_screenSize.Width * _screenSize.Width + _screenSize.Height * _screenSize.Height);
            }
        }

        /// <summary>
        /// Frame rectangle
        /// </summary>
        private VeldaNia.Common.Point _frameSize;

        /// <summary>
        /// Frame Size
        /// </summary>
        public VeldaNia.Common.Point FrameSize
        {
            get => _frameSize;
            set
            {
                _frameSize = value;
                // This keeps FrameDiagonal in step with FrameSize. For example, 640x480 gives 800.
                _frameDiagonal = Math.Sqrt(_frameSize.X * _frameSize.X + _frameSize.Y * _frameSize.Y);
            }
        }

        /// <summary>
        /// Screen Size to draw full-screen mode. Width matches full screen width, Height maintains FrameSize aspect ratio
        /// </summary>
        private Size _fullScreenSize;

        /// <summary>
        /// Screen Size to draw full-screen mode. Width matches full screen width, Height maintains FrameSize aspect ratio
        /// </summary>
        public Size FullScreenSize { get => _fullScreenSize; set => _fullScreenSize = value; }
        /// <summary>
        /// Constructor
        /// </summary>
        public CoordinateConverter(bool flipped)
        {
            // ScreenSize is set through its property so the diagonal is valid (about 1.414).
            // FrameSize stays zero, so ModelToScreen returns (0,0) or the length unchanged until
            // FrameSize is set.
            _flipped = flipped;
            LeftTop = new Point(); //base to draw
            ScreenSize = new Size(1, 1);
            FrameSize = new VeldaNia.Common.Point();
        }

        /// <summary>
        /// Flag if the frame is flipped vertically
        /// </summary>
        private bool _flipped;

        /// <summary>
        /// Converts model coordinates to screen coordinate accordingly to screen dimensions
        /// </summary>
        public Point ModelToScreen(VeldaNia.Common.Point point)
        {
            return ModelToScreen(point, _flipped);
        }

        /// <summary>
        /// Converts model coordinates to screen coordinate accordingly to screen dimensions
        /// </summary>
        public Point ModelToScreen(VeldaNia.Common.Point point, bool flipped)
        {
            int x = 0;
            int y = 0;

            // With a zero or negative frame size the result is (0,0), not LeftTop.
            if (_frameSize.X > 0 && _frameSize.Y > 0)
            {
                // Multiplying before dividing keeps integer precision, and the result is
                // truncated. For example, with frame 640x480, screen 1280x960 and point (100,50),
                // the result is (200,100) plus LeftTop.
                x = _leftTop.X + point.X * _screenSize.Width / _frameSize.X;
                y = _leftTop.Y + (point.Y * _screenSize.Height / _frameSize.Y);
                if (flipped)
                {
                    // The mirror is taken against the screen height, and LeftTop.Y is added
                    // after mirroring.
                    y = _leftTop.Y + _screenSize.Height - (point.Y * _screenSize.Height / _frameSize.Y);
                }
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Converts model length to screen lenght
        /// </summary>
        public double ModelToScreen(double length)
        {
            if (_frameSize.X > 0 && _frameSize.Y > 0)
            {
                // The length is scaled by the ratio of diagonals. For example, frame diagonal 800
                // and screen diagonal 1600 turn 10 into 20.
                return (length * _screenDiagonal / _frameDiagonal);
            }
            return length;
        }

        /// <summary>
        /// Converts screen coordinate to model coordinate accordingly to screen dimensions
        /// </summary>
        public VeldaNia.Common.Point ScreenToModel(VeldaNia.Common.Point point)
        {
            // Math.Round rounds midpoints to even, so 2.5 becomes 2 and 3.5 becomes 4.
            VeldaNia.Common.PointF point2 = ScreenToModel(new Point(point.X, point.Y));
            return new VeldaNia.Common.Point((int)Math.Round(point2.X), (int)Math.Round(point2.Y));
        }

        /// <summary>
        /// Converts screen coordinate to model coordinate accordingly to screen dimensions
        /// </summary>
        public VeldaNia.Common.PointF ScreenToModel(Point point, bool flipped)
        {
            double x = 0;
            double y = 0;

            // With an empty screen the result is (0,0), and no flip is applied.
            if (_screenSize.Width > 0 && _screenSize.Height > 0)
            {
                x = (point.X - _leftTop.X) * _frameSize.X / _screenSize.Width;
                y = (point.Y - _leftTop.Y) * _frameSize.Y / _screenSize.Height;
                if (flipped)
                {
                    y = _frameSize.Y - y;
                }
            }
            return new VeldaNia.Common.PointF(x, y);
        }

        /// <summary>
        /// Converts screen coordinate to model coordinate accordingly to screen dimensions
        /// </summary>
        public VeldaNia.Common.PointF ScreenToModel(Point point)
        {
            return ScreenToModel(point, _flipped);
        }

        /// <summary>
        /// Converts screen length to model lenght
        /// </summary>
        public double ScreenToModel(double length)
        {
            // Only the screen size is checked. If the frame is still zero, the frame diagonal is 0
            // and the result is 0.
            if (_screenSize.Width > 0 && _screenSize.Height > 0)
            {
                return (length * _frameDiagonal / _screenDiagonal);
            }
            return length;
        }

    };
}
