/*
 * Defines the contract for a disposable per-channel module view, keyed by channel Id, exposing a
 * WPF element and a start sequence that runs inside a content presenter.
 */
using System;

using System.Reactive;
using System.Windows;

using Ixnotro.Common.Ui.Interfaces;

using Ixnotro.Common.Types;

using UtilsCommon;

namespace PerChannelDialog
{
    public interface IModulePresenter
        : IDisposable
    {
        Id<ICoreChannelConfigModel> Id { get; }

        FrameworkElement View { get; }

        IObservable<Unit?> Start(IContentPresenter iPresenter);
    }
}
