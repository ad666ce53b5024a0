/*
 * An immutable snapshot of a percentage with total and done counts; the constructor stores the
 * values without checking them.
 */
using System;

namespace Ixnotro.Common.Types
{
    public class ProgressModel
    {
        public Double Percent { get; }
        public int Total { get; }
        public int Done { get; }

       
        public ProgressModel(double percent, int total, int done)
        {
            Percent = percent;
            Total = total;
            Done = done;
        }

    }
}
