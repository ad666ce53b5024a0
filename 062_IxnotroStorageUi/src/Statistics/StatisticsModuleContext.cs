/*
 * Describes the statistics view as a per-channel module. It supplies a fixed menu name, icon
 * resource and title resource, along with a constant module id. For a given channel, engine and
 * storage provider it builds a StatisticsPresenter.
 */
using System;
using PerChannelDialog;
using System.Reactive.Concurrency;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;

namespace Ixnotro.Storage.Ui.Statistics
{
    public class StatisticsModuleContext : ModuleContext
    {
        const string _id = "AB9C2100-6271-4A58-9A75-A3E93537FA1A";
        const string _menuName = "Statistics";
        const string _menuIconRes = "statistics_i";

        public override string MenuName
        {
            get
            {
                return _menuName;
            }
        }

        public override string IconResName 
        { 
            get
            {
                return _menuIconRes;
            }
        }

        /// <summary>
        /// The title resource key is the same string as the menu name.
        /// </summary>
        public override string TitleResName
        {
            get
            {
                return _menuName;
            }
        }

        public override Guid Id
        {
            get
            {
                // The guid is parsed again on each read, but every read returns the same value.
                return Guid.Parse(_id);
            }
        }

        public StatisticsModuleContext(IScheduler ctx) : base(ctx)
        { }

        /// <summary>
        /// A new presenter is created on each call, and nothing here caches it.
        /// </summary>
        public override IModulePresenter Create(IVideoChannel chan, ILorvetiaEngine engine, IStorageProvider storProvider)
        {
            return new StatisticsPresenter(chan, engine, storProvider);
        }
    }
}
