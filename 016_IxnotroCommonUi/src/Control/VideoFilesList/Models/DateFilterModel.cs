/*
 * Holds an optional date range; either bound may be null, and nothing here checks that From comes
 * before To.
 */
using System;

namespace Ixnotro.Common.Ui.Control.VideoFilesList.Models
{
    public class DateFilterModel
    {
        public DateFilterModel(DateTime? from, DateTime? to)
        {
            From = from;
            To = to;
        }

        public DateTime? From { get; }

        public DateTime? To { get; }
    }
}
