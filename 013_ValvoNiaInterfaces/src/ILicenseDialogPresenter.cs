/*
 * Declares a presenter whose Start, given a content presenter, returns a stream of streams of
 * dialog results.
 */
using System;
using Ixnotro.Common.Ui.Interfaces;
using ValvoNia.Interfaces.Results;

namespace ValvoNia.Interfaces
{
    public interface ILicenseDialogPresenter
    {
        IObservable<IObservable<LicenseDialogResult.Result>> Start(IContentPresenter iPresenter);
    }
}
