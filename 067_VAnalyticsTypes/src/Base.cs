/*
 * Value types for normalized image geometry: a point, a rectangle given by its four edges, and a
 * position that pairs a point with a processing time. A trajectory wraps an array of positions,
 * and its Clone copies that array so the copy can change independently.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace VAnalytics.Types
{
    ///<summary>
    /// Точка на плоскости
    ///</summary>
    public struct VAPoint
    {
        public double X { get; }
        public double Y { get; }

        public VAPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override bool Equals(object obj) 
        {
            if (obj is VAPoint)
            {
                var another = (VAPoint)obj;
                // Coordinates are compared with exact double equality, so points that differ only
                // by rounding, such as 0.1+0.2 and 0.3, are not equal.
                return another.X == this.X && another.Y == this.Y;
            }
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Combines both coordinates into one hash through a temporary tuple.
            return Tuple.Create(X, Y).GetHashCode();
        }

        public static bool operator ==(VAPoint left, VAPoint right)
        {
            return left.X == right.X && left.Y == right.Y;
        }

        public static bool operator !=(VAPoint left, VAPoint right)
        {
            // This is the exact negation of ==, so for any pair exactly one of the two operators
            // is true.
            return left.X != right.X || left.Y != right.Y;
        }
    }
    
    /// <summary>
    /// Прямоугольник.
    /// Лежит в границах изображения (1, 0)-(0, 1)
    /// </summary>
    public struct VARect
    {
        /// <summary>
        /// Левая граница
        /// </summary>
        public double Left { get; }
        
        /// <summary>
        /// Правая граница
        /// </summary>
        public double Right { get; }
        
        /// <summary>
        /// Верхняя граница
        /// </summary>
        public double Top { get; }
        
        /// <summary>
        /// Нижняя граница
        /// </summary>
        public double Bottom { get; }

        /// <summary>
        /// Edges are taken in the order left, right, top, bottom and stored unchecked, so nothing
        /// enforces left &lt; right or the unit range.
        /// </summary>
        public VARect(double left, double right, double top, double bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }
    }

    /// <summary>
    /// Описание позиции объекта
    /// </summary>
    public struct VAPosition
    {
        /// <summary>
        /// Координаты объекта
        /// </summary>
        public VAPoint Point { get; }
        
        /// <summary>
        /// Время обработки 
        /// </summary>
        public double Time { get; }

        public VAPosition(VAPoint point, double time)
        {
            Point = point;
            Time = time;
        }
    }
    
    /// <summary>
    /// Трек объекта
    /// </summary>
    public class VATrajectory
    {
        /// <summary>
        /// Список координат
        /// </summary>
        public VAPosition[] Positions { get; }
        
        public VATrajectory(VAPosition[] positions)
        {
            Positions = positions;
        }

        public VATrajectory Clone()
        {
            // ToArray gives a new array, and since VAPosition is a struct its elements are copied
            // too, so the clone shares nothing with the source. Throws if Positions is null.
            return new VATrajectory(Positions.ToArray());
        }
    }
}
