using System.Drawing;
using VeldaNia.Config;
using Garlebex.VaCommon;

namespace VAnalytics.VaCommon.Flow
{
    /// <summary>
    /// Client code uses this class for objects on the scene
    /// This class holds current properties of a single object
    /// </summary>
    public class Object
    {
        /// <summary>
        /// Relative object rectangle with float coordinates in based of RESULTS
        /// </summary>
        public VeldaNia.Common.RectangleF relativeRect = new VeldaNia.Common.RectangleF();

        /// <summary>
        /// Relative object rectangle with integer coordinates in based of SCREEN resolution
        /// </summary>
        public Rectangle rect;

        /// <summary>
        /// Relative object position with float coordinates based on the RESULTS resolution
        /// </summary>
        public VeldaNia.Common.PointF relativePosition = new VeldaNia.Common.PointF();

        /// <summary>
        /// Relative object Start position with float coordinates based on the RESULTS resolution
        /// </summary>
        public VeldaNia.Common.PointF relativeStartPosition = new VeldaNia.Common.PointF();

        /// <summary>
        /// Relative object trajectory with float coordinates based on the RESULTS resolution
        /// </summary>
        public VeldaNia.Common.PointF[] relativeTrajectory = new VeldaNia.Common.PointF[0];

        /// <summary>
        /// Special Workflow-dependent object class ID
        /// </summary>
        public int id = -1;

        /// <summary>
        /// Object's physical position in meters related to the MODEL of path-of-travel in 2D
        /// </summary>
        public Position position = new Position();

        /// <summary>
        /// Object's physical start position in meters related to the MODEL of path-of-travel in 2D
        /// </summary>
        public Position startPosition = new Position();

        /// <summary>
        /// Object's trajectory of physical position in meters related to the MODEL of path-of-travel in 2D
        /// </summary>
        public Position[] trajectory = new Position[0];

        /// <summary>
        /// Special Workflow-dependent object class TYPE
        /// </summary>
        public int type = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public Object(int id_, int type_, Position position_, Rectangle rect_, Position startPosition_, Position[] trajectory_)
        {
            this.id = id_;
            this.type = type_;
            // The position is copied through Position's copy constructor, so later changes to the
            // caller's instance do not reach this object. A null position_ or startPosition_
            // throws here, because that constructor reads its argument.
            this.position = new Position(position_);
            // Rectangle is a struct, so this assignment stores an independent copy.
            this.rect = rect_;
            this.startPosition = new Position(startPosition_);

            // A null trajectory becomes an empty array, so readers can loop over trajectory
            // without checking for null.
            int trajectoryLength = trajectory_ == null ? 0 : trajectory_.Length;
            this.trajectory = new Position[trajectoryLength];
            for (int i = 0; i < trajectoryLength; ++i)
            {
                // Each point is copied on its own, so the stored array shares no Position
                // instances with the caller. A null element throws.
                this.trajectory[i] = new Position(trajectory_[i]);
            }
        }

    };
}
