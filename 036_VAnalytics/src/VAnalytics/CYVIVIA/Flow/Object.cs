using System.Drawing;
using VAnalytics.VaCommon.Flow;

namespace VAnalytics.CYVIVIA.Flow
{
    /// <summary>
    /// An object of the CYVIVIA engine; Origin names what kind of object it is (the resource
    /// keys of the origin texts are these member names).
    /// </summary>
    public class Object : VaCommon.Flow.Object
    {
        public enum Origin : int
        {
            Unknown = 0,
            Vehicle = 1,
            Pedestrian = 2,
            Face = 4
        }

        public Object(int id_, int type_, Position position_, Rectangle rect_, Position startPosition_, Position[] trajectory_)
            : base(id_, type_, position_, rect_, startPosition_, trajectory_)
        {
        }
    }
}
