/*
 * Contract for fetching recording packs for an identifier between two times, delivered as an
 * observable.
 */
using System;
using System.Reactive;
using Ixnotro.Common.Types;

namespace Ixnotro.Common.Ui.Control.VideoFilesList
{
    public interface IArchiveDataProvider
    {
        IObservable<MediaStoragePackModel[]> GetRecordings(string idValue, DateTime from, DateTime to);
    }
}
