/*
 * Turns a stream of handles into a stream of content presenters: each handle becomes a new
 * MPresenter, and errors go to LogE.
 */
using System;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Interfaces;
using Loggers;
using UtilsDisposables;

namespace Player.Pipe
{
    internal class ContentPresenterFactory
    {
        public IObservable<IContentPresenter> GetProcessDialogPresenter(IObservable<long> handle)
        {
            return handle.Select(h => new MPresenter(h),
                    e => e.LogE())
                ;
        }
    }
}
