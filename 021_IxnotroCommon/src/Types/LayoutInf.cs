/*
 * Grid layout value made of rows, columns and a split flag. It supports ==, !=, Equals and a hash
 * code over all three fields, plus TheSame, a looser check on rows and columns only.
 */
using System;

namespace Ixnotro.Common.Types
{
    public struct LayoutInf
    {
        public int Rows;
        public int Columns;
        public bool Split;

        /// <summary>
        /// Ignores Split; for example, a 2x2 split layout and a 2x2 unsplit layout match here but
        /// differ under ==.
        /// </summary>
        public bool TheSame(LayoutInf dest)
        {
            return Rows == dest.Rows && Columns == dest.Columns;
        }

        public static bool operator ==(LayoutInf m1, LayoutInf m2)
        {
            return m1.Equals(m2);
        }

        public static bool operator !=(LayoutInf m1, LayoutInf m2)
        {
            return !m1.Equals(m2);
        }

        public override bool Equals(object obj)
        {
            return obj is LayoutInf && Equals(this, (LayoutInf)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal layouts hash alike.
            return Tuple.Create(Rows, Columns, Split).GetHashCode();
        }

        private static bool Equals(LayoutInf m1, LayoutInf m2)
        {
            if (ReferenceEquals(m1, m2))
                return true;

            return ReferenceEquals(m1, null) ? ReferenceEquals(m2, null) : !ReferenceEquals(m2, null) && (m1.Rows == m2.Rows && m1.Columns == m2.Columns && m1.Split == m2.Split);
        }
    }
}
