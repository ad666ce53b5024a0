/*
 * Ties one video panel cell to a video channel: the constructor fixes its grid position and
 * channel id, and Start merges the channel's events into one Result stream. When the view sends a
 * window handle through SetHandleCommand, the channel is told to show video there with a context
 * menu. Channel requests and drops become results for the caller, and when the stream ends the
 * channel is told to hide. Start must run on a thread that has a synchronization context, because
 * both channel streams are marshalled onto it.
 */
using System.Windows;
using System.Reactive.Linq;
using System.Reactive;
using System.Threading;

using Ixnotro.Core.Interfaces;
using Result = DravoDor.Results.VideoPanelViewModel.Result;
using Ixnotro.Common.Types;
using DravoDor.PanelVideoChannels.Models;
using UtilsWpf;
using static Loggers.Logger;
using Loggers;
using Ixnotro.Core.Interfaces.Records;
using UtilsDisposables;
using UtilsCommon;
using Ixnotro.Core.Interfaces.Results;
using System;
using Ixnotro.Common.Models;
using System.Collections.Generic;

namespace DravoDor.PanelVideoChannels.ViewModels;

public class VideoPanelViewModel : DependencyObject
{
    public static readonly DependencyProperty RowProperty = PropDpEx.Register(nameof(Row));
    public int Row
    {
        get => (int)GetValue(RowProperty);
        set => SetValue(RowProperty, value);
    }

    public static readonly DependencyProperty ColumnProperty = PropDpEx.Register(nameof(Column));
    public int Column
    {
        get => (int)GetValue(ColumnProperty);
        set => SetValue(ColumnProperty, value);
    }

    public DateTime CreateTime { get; }
    public IObservableCommand<long> SetHandleCommand { get; }
    public IObservable<bool> ObserveHighlighted { get; }
    public Id<ICoreChannelConfigModel> CoreChannelId { get; }

    private readonly IVideoChannel _videoChannel;

    private void Match(Unit doubleClick, SwapModel swapChannels, Id<ICoreChannelConfigModel> remove, ChanIdValueRecord<Guid> showVideoArchive)
    {
    }

    public VideoPanelViewModel(CreatePanelModel model, IVideoChannel videoChannel, IObservable<ChanIdValueRecord<bool>> observeHighlighted)
    {
        CreateTime = model.CreateTime;
        CoreChannelId = model.CoreChannelId;
        Row = model.PosY;
        Column = model.PosX;

        _videoChannel = videoChannel;
        // Highlight notifications come in one shared stream; only those whose Id equals this
        // panel's CoreChannelId pass, reduced to their bool.
        ObserveHighlighted = observeHighlighted.Where(it => it.Id == CoreChannelId).Select(it => it.Value);
        SetHandleCommand = new SubjectCommand<long>();
    }

    public IObservable<Result> Start(long ownerHandle, MenuItemModel[] items)
    {
        // The extend-live-view item always goes first, ahead of the caller's items, in the menu
        // sent with each show.
        var extendLiveViewItem = new MenuItemModel(Guid.Empty, "TExtendLiveView", "ExtendLiveViewIcon");
        var mlist = new List<MenuItemModel>(items);
        mlist.Insert(0, extendLiveViewItem);

        // Each handle from the view sends a Show context with that handle, the owner and the menu;
        // the merge sees only a skip result.
        var handleSetted = SetHandleCommand
            .Do(h => SetChannelContext(VideoContextType.Show, h, ownerHandle, mlist.ToArray()));
        var archiveExpectRequest = _videoChannel.ObserveChannelRequest
            .ObserveOnSafe(SynchronizationContext.Current!);
        // A drop carries another channel's id, paired with this channel's id as a swap request.
        var folderPathRequest = _videoChannel.ObserveDrop
            .ObserveOnSafe(SynchronizationContext.Current!)
            .Select(i => new SwapModel(_videoChannel.Id, Id<ICoreChannelConfigModel>.NewId(i)), e => Log(e));

        // Channel requests map by case to a double-click, a remove of this panel's channel, or a
        // show-archive for this channel with the given service id; any other case is skipped.
        return Result
            .Merge(
                handleSetted.Select(_ => Result.SkipReturn()),
                folderPathRequest.Select(Result.ReturnWithSwapChannels),
                archiveExpectRequest.Select(it => it.Match(
                    Result.ReturnWithDoubleClick,
                    _ => Result.ReturnWithRemove(CoreChannelId),
                    serviceId => Result.ReturnWithShowVideoArchive(new(CoreChannelId, serviceId)),
                    _ => Result.SkipReturn()
                ))
            )
            .FinallySafe(
                () =>
                {
                    LoggerEx.LogDebug1("VideoPipeView Finalizer send hide");
                    // On completion, error or disposal the channel gets a Hide context with zero
                    // handles and an empty menu.
                    SetChannelContext(VideoContextType.Hide, 0, 0, new MenuItemModel[0]);
                },
            e => Log(e));
    }

    private void SetChannelContext(VideoContextType cont, long handle, long owner, MenuItemModel[] items)
    {
        LoggerEx.LogDebug1($"SetVideoPipeContext: {cont}  {handle}");
        _videoChannel.SetVideoPipeContext(new VideoPipeContext(cont, handle, items, owner));
    }
}
