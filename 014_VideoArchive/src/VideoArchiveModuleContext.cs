/*
 * Registers the archive viewer with the host: it supplies a fixed module id, resource keys for the
 * menu, icon and title, and a factory that builds one VideoArchivePresenter per video channel.
 */
using System;
using System.Reactive.Concurrency;
using BrandContract;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;
using PerChannelDialog;

namespace VideoArchive
{
    public class VideoArchiveModuleContext : ModuleContext
    {
        private const string _id = "E9D2885E-9D5D-4602-AC43-AEAEC41AA737";
        private const string _menuName = "ArchiveViewer";
        private const string _menuIconRes = "ArchiveMenuIcon";
        private readonly IServiceResources resources;

        public override string MenuName => _menuName;
        public override string IconResName => _menuIconRes;
        /// <summary>
        /// The constant is parsed on every read, so the same Guid is returned each time.
        /// </summary>
        public override Guid Id => Guid.Parse(_id);
        /// <summary>
        /// The title uses the same resource key as the menu name.
        /// </summary>
        public override string TitleResName => _menuName;

        public VideoArchiveModuleContext(IScheduler ctx, IServiceResources resources) : base(ctx)
        {
            this.resources = resources;
        }

        /// <summary>
        /// Each call returns a new presenter that shares the resources given to this context.
        /// </summary>
        public override IModulePresenter Create(IVideoChannel chan, ILorvetiaEngine engine,
            IStorageProvider storProvider)
            => new VideoArchivePresenter(chan, storProvider, resources);

    }
}
