/*
 * Manages one resizable tabbed dialog window per module, holding one tab per video channel. Show
 * creates the window on first use, reuses an existing channel's presenter or creates one through
 * the module context, and then brings that tab forward. Each tab owns a CompositeTrack that holds
 * the module presenter, its tab registration and a cleanup step; the window closes when the last
 * tab is released. Closing the window removes every tab's track. Engine collection changes drop
 * the presenters whose channel Id matches the UpdateJoin ToRemove set.
 */
using System;

using System.Collections.Generic;
using System.Windows;

using System.Linq;

using System.Reactive;
using System.Reactive.Disposables;

using System.Reactive.Linq;

using System.Threading;

using Loggers;

using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;

using UtilsCommon;

using UtilsDisposables;

using UtilsWpf;

namespace PerChannelDialog
{
    public class PerChannelDialogPresenter : DisposableBase
    {
        /// <summary>
        /// Null while no window is open. Show and the cleanup steps create it and clear it again.
        /// </summary>
        private Context _dialogContext;

        private readonly ModuleContext _moduleContext;
        private readonly string _resKey;
        /// <summary>
        /// Maps each live module presenter to the CompositeTrack that owns its tab and cleanup.
        /// </summary>
        private readonly Dictionary<IModulePresenter, IDisposable> _modulePresenters;

        public Guid ModuleId => _moduleContext.Id;
        public string MenuItem => _moduleContext.MenuName;
        public string IconResName => _moduleContext.IconResName;

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public PerChannelDialogPresenter(ModuleContext moduleContext, ILorvetiaEngine engine, string resKey)
        {
            _moduleContext = moduleContext;
            _resKey = resKey;
            _modulePresenters = new Dictionary<IModulePresenter, IDisposable>();

            // Collection changes are handled on the synchronization context captured at
            // construction, so this must run on the UI thread. Presenters are joined to the new
            // items by Id, and each entry in ToRemove has its track disposed and is then removed
            // from the map.
            engine.ObserveCollectionChanged
                .ObserveOnSafe(SynchronizationContext.Current)
                .Subscribe(
                    it =>
                    {
                        _modulePresenters.UpdateJoin(it, i => i.Key.Id, i => i.Id).ToRemove.ForEach(
                            i =>
                            {
                                _modulePresenters[i.Key].Dispose(e => LoggerEx.Log(e));
                                _modulePresenters.Remove(i.Key);
                            },
                            e => LoggerEx.Log(e));
                    }, e => LoggerEx.Log(e), _disposables);
        }

        public void Show(IContentPresenter contPresenter, IVideoChannel chanId, ILorvetiaEngine engine, IStorageProvider storProvider)
        {
            ActivateDialogWindow(contPresenter);

            // Presenters are matched by channel Id, so a second Show for the same channel reuses
            // its tab instead of adding another.
            var iModelPresenter = _modulePresenters.Select(i => i.Key).FirstOrDefault(i => i.Id == chanId.Id);

            if (iModelPresenter == null)
            {
                // The per-tab track is itself added to _disposables, so disposing this presenter
                // releases every tab.
                var disp = _disposables.AddNew(new CompositeTrack());

                iModelPresenter = disp.AddNew(_moduleContext.Create(chanId, engine, storProvider));

                // The map entry is added before the tab is shown, so the cleanup step below can
                // find and remove it.
                _modulePresenters.Add(iModelPresenter, disp);

                disp.AddNew(_dialogContext.ShowTab(iModelPresenter.View));

                // Runs when the tab's track is disposed. For example, with two tabs open,
                // releasing one leaves a count of 1 and the window stays open; releasing the
                // second reaches 0, closes the window and clears the context.
                disp.Add(Disposable.Create(() =>
                {
                    _modulePresenters.Remove(iModelPresenter);

                    if(_modulePresenters.Count == 0)
                    {
                        _dialogContext.Dispose(e => LoggerEx.Log(e)); ;
                        _dialogContext = null;
                    }
                }));

                // Only the first value or completion of Start matters: either one, or termination,
                // removes the tab's track from _disposables. The subscription is stored in the
                // track itself, so it ends when the track is released.
                iModelPresenter
                    .Start(_dialogContext.TabPresenter)
                    .Take(1)
                    .FinallySafe(() => _disposables.Remove(disp), e => LoggerEx.Log(e))
                    .Subscribe(
                        _ => _disposables.Remove(disp),
                        e => LoggerEx.Log(e),
                        disp);
            }

            // Runs for both new and reused presenters, so the requested channel's tab is always
            // brought to the front.
            _dialogContext.ActivateTab(iModelPresenter.View);
        }

        /// <summary>
        /// Creates and shows the window only when none is open; otherwise it just activates the
        /// existing one.
        /// </summary>
        private void ActivateDialogWindow(IContentPresenter contPresenter)
        {
            if(_dialogContext == null)
            {

                _dialogContext = new Context(_resKey);
                _dialogContext.ShowDialog(contPresenter);

                _dialogContext.ObserveExit
                    .Subscribe(
                        _ =>
                        {
                            // The values are copied first, so the loop does not enumerate
                            // _modulePresenters while tab tracks are being removed.
                            _modulePresenters.Values.ToList().ForEach(d => _disposables.Remove(d));
                            // The null check covers the case where removing the tracks has already
                            // disposed and cleared the context.
                            _dialogContext?.Dispose(e => LoggerEx.Log(e));
                            _dialogContext = null;
                        },
                        e => LoggerEx.Log(e),
                        _disposables);
            }

            _dialogContext.Activate();
        }

        protected override void Dispose(bool disposing)
        {
            if(!disposing)
                return;

            _disposables.Dispose(e=>LoggerEx.Log(e));
        }

        /// <summary>
        /// Owns the DialogWindow and its TabDialogControl content. Disposing the context closes the
        /// window.
        /// </summary>
        private class Context : IDisposable
        {
            private readonly DialogWindow _dialog;

            public IObservable<Unit> ObserveExit => _dialog.ObserveClosed().Select(_ => Unit.Default);

            public TabItemPresenter TabPresenter { get; }

            public Context(string resourceKey)
            {
                var dialogTabCtrl = new TabDialogControl();

                // The window opens at 900 by 700 and cannot be resized below 800 by 600. Style
                // becomes null if the ResizableDialog resource is not found.
                _dialog = new DialogWindow
                {
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch,
                    Content = dialogTabCtrl,
                    MinHeight = 600,
                    MinWidth = 800,
                    Width = 900,
                    Height = 700,
                    SizeToContent = SizeToContent.Manual,
                    ShowInTaskbar = true,
                    Style = Application.Current.TryFindResource("ResizableDialog") as Style
                };

                TabPresenter = new TabItemPresenter(dialogTabCtrl);

                // The title comes from the resource key given at construction and is null if that
                // resource is missing.
                _dialog.Title = Application.Current.TryFindResource(resourceKey)?.ToString();
            }

            internal void Activate()
            {
                _dialog.Activate();
            }

            internal void ActivateTab(FrameworkElement view)
            {
                TabPresenter.ActivateTab(view);
            }

            internal IDisposable ShowTab(FrameworkElement view)
            {
                return TabPresenter.ShowView(view);
            }

            internal void ShowDialog(IContentPresenter contentPresenter)
            {
                // Shows the window non-modally, with no owner and with a taskbar icon.
                contentPresenter.Show(_dialog, false, true);
            }

            public void Dispose()
            {
                _dialog.Close();
            }
        }
    }
}
