/*
 * Bundles an array of storage events with a From and To range. All three are fixed in the
 * constructor, and the array is stored as passed, not copied.
 */
using System;
using Ixnotro.Storage.Interfaces.Types;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.Models
{
    internal class DataBaseEventModelCollection
    {
        public StorageEventModel[] DataBaseEvents { get; }

        public DateTime From { get; }

        public DateTime To { get; }

        public DataBaseEventModelCollection(DateTime from, DateTime to, StorageEventModel[] dataBaseEvents)
        {
            From = from;
            To = to;
            DataBaseEvents = dataBaseEvents;
        }
    }
}
