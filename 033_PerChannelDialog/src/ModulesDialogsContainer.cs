/*
 * Builds one PerChannelDialogPresenter per module context, keyed by the context's Guid, and routes
 * show requests to the matching presenter. MenuItems projects those presenters into menu entries.
 * Every presenter is tracked in one composite, so disposing the container disposes all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;

using UtilsCommon;
using UtilsDisposables;

using Loggers;

namespace PerChannelDialog
{
    public class ModulesDialogsContainer : DisposableBase
    {
        private readonly Dictionary<Guid, PerChannelDialogPresenter> _dialogPresenters;

        /// <summary>
        /// A new array is built on each read, in the dictionary's enumeration order.
        /// </summary>
        public MenuItemModel[] MenuItems =>
            _dialogPresenters.Values
                .Select(it => new MenuItemModel(it.ModuleId, it.MenuItem, it.IconResName))
                .ToArray();

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public ModulesDialogsContainer(ILorvetiaEngine engine, params ModuleContext[] contexts)
        {
            // A null params array is treated as no modules, which leaves an empty dictionary.
            contexts = contexts ?? new ModuleContext[0];
            // ToDictionary throws ArgumentException if two contexts share an Id. Each presenter is
            // added to _disposables as it is created, so any built before such a throw are already
            // tracked.
            _dialogPresenters =
                contexts.ToDictionary(
                    i => i.Id,
                    i =>
                        _disposables.AddNew(
                            new PerChannelDialogPresenter(i, engine, i.TitleResName)));
        }

        public void ShowModuleDialog(IContentPresenter contPres, Guid id, IVideoChannel chan, ILorvetiaEngine engine, IStorageProvider storProvider)
        {
            var presenter = _dialogPresenters.Get(id);

            if (presenter == null)
            {
                LoggerEx.Log($"NOT FOUNDED DIALOG PRESENTER FOR THE MODULE {id}");
                var ids = string.Join(Environment.NewLine, _dialogPresenters.Keys);
                LoggerEx.Log("PRESENTERS LIST:" + Environment.NewLine + ids);
                // An unknown Id is logged with the list of known Ids, and the call then falls back
                // to whichever presenter the dictionary enumerates first.
                presenter = _dialogPresenters.FirstOrDefault().Value;
            }

            presenter.Show(contPres, chan, engine, storProvider);
        }

        protected override void Dispose(bool disposing)
        {
            if(!disposing)
                return;

            // Disposes every presenter, passing any exception to the logger.
            _disposables.Dispose(e => LoggerEx.Log(e));
        }
    }
}
