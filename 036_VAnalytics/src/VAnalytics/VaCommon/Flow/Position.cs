/*
 * A plain pair of an integer point and a time value. The copy constructor copies both fields, and
 * because Point is a struct, the copy does not follow later changes to the source.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using VeldaNia.Config;
using Garlebex.VaCommon;
using Player.Interfaces;

namespace VAnalytics.VaCommon.Flow
{
    public class Position
    {
        public System.Drawing.Point point = new System.Drawing.Point();
        public double time;

        public Position()
        { }

        public Position(System.Drawing.Point point_, double time_)
        {
            point = point_;
            time = time_;
        }

        public Position(Position position)
        {
            point = position.point;
            time = position.time;
        }
    }
}
