/*
 * Describes one module to the dialog layer: its menu text, icon and title resource keys and a Guid
 * identity, plus a factory that builds a module presenter for a given channel, engine and storage
 * provider; the scheduler passed to the constructor is kept as SyncContext.
 */
using System;
using System.Reactive.Concurrency;

using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;

namespace PerChannelDialog
{
    public abstract class ModuleContext
    {
        public abstract string MenuName { get; }
        public abstract string IconResName { get; }
        public abstract string TitleResName { get; }
        public abstract Guid Id { get; }
        public abstract IModulePresenter Create(IVideoChannel chan, ILorvetiaEngine engine, IStorageProvider storProvider);
        public IScheduler SyncContext { get; }

        protected ModuleContext(IScheduler ctx)
        {
            SyncContext = ctx;
        }
    }
}
