/*
 * Keeps the communication event-type config on disk and publishes its changes. LorvetiaConfigModel
 * is a value compared by its event-type array, LorvetiaConfigEx maps it to and from the stored
 * IxnotroConfig, and IxnotroConfigManager wraps a ConfigManager<IxnotroConfig> whose loads and
 * saves run on one static EventLoopScheduler. On construction the manager rewrites the loaded
 * config once. It then exposes each change as a pair of previous and current models.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using UtilsCommon;
using UtilsDisposables;
using Logger = Loggers.LoggerEx;

namespace Ixnotro.Communication.Config
{
    /// <summary> Модель конфигов </summary>
    public class LorvetiaConfigModel
    {
        public EventTypeModels[] RestrictedEventTypes { get; }

        public LorvetiaConfigModel(EventTypeModels[] eventTypes)
        {
            RestrictedEventTypes = eventTypes;
        }

        /// <summary>
        /// Both operators route to the private static Equals overload. Overload resolution prefers
        /// it over object.Equals for two LorvetiaConfigModel arguments, so null operands are
        /// handled there.
        /// </summary>
        public static bool operator ==(LorvetiaConfigModel m1, LorvetiaConfigModel m2)
        {
            return Equals(m1, m2);
        }

        public static bool operator !=(LorvetiaConfigModel m1, LorvetiaConfigModel m2)
        {
            return !Equals(m1, m2);
        }

        public override bool Equals(object obj)
        {
            return obj is LorvetiaConfigModel aModel && Equals(this, aModel);
        }

        public override int GetHashCode()
        {
            return string.Join("", RestrictedEventTypes).GetHashCode();
        }

        /// <summary>
        /// The null checks use ReferenceEquals rather than ==, because == would call back into this
        /// method. Two non-null models are equal when ArrayEquals accepts their arrays, comparing
        /// each element pair with ==.
        /// </summary>
        private static bool Equals(LorvetiaConfigModel m1, LorvetiaConfigModel m2)
        {
            if (ReferenceEquals(m1, m2))
                return true;
            if (ReferenceEquals(m1, null))
                return false;
            if (ReferenceEquals(m2, null))
                return false;
            return m1.RestrictedEventTypes.ArrayEquals(m2.RestrictedEventTypes, (a, b) => a == b);
        }
    }

    /// <summary> Расширения моделей конфигов </summary>
    internal static class LorvetiaConfigEx
    {
        /// <summary>
        /// The model's RestrictedEventTypes become the stored config's ApprovedEventTypes, and the
        /// reverse conversion reads ApprovedEventTypes back. For example, a model holding [A, B]
        /// saves as ApprovedEventTypes [A, B] and loads again as a model with RestrictedEventTypes
        /// [A, B].
        /// </summary>
        public static IxnotroConfig Convert(this LorvetiaConfigModel dev)
        {
            return IxnotroConfig.Create(dev.RestrictedEventTypes);
        }

        public static LorvetiaConfigModel Convert(this IxnotroConfig dev)
        {
            return new LorvetiaConfigModel(IxnotroConfig.GetValid(dev).ApprovedEventTypes);
        }
    }

    public partial class IxnotroConfigManager : ConfigManagerBase<IxnotroConfigManager>
    {
        private readonly ConfigManager<IxnotroConfig> _confManager;
        /// <summary>
        /// Static, so every instance queues its work onto the same single scheduler thread, where
        /// items run one after another in the order they were queued.
        /// </summary>
        private static readonly IScheduler _ctx = new EventLoopScheduler();
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public IObservable<ConfigsPair<LorvetiaConfigModel>> ObserveConfig { get; }

        public static IxnotroConfigManager Get()
        {
            return Get(() => new IxnotroConfigManager());
        }

        private IxnotroConfigManager()
        {
            _confManager = _disposables.AddNew(new ConfigManager<IxnotroConfig>(
                IxnotroCommunicationEnvironmentConfig.LorvetiaCommunicationsConfigDir,
                Common.Configs.EnvironmentConfig.ConfigName, DefaultConfig, _ctx, GetType().Name));

            CreateDefault();
            // Previous is null on the first change, so it is converted only when present, while
            // Current is converted unconditionally.
            ObserveConfig = _confManager.ObserveConfig.Select(it => new ConfigsPair<LorvetiaConfigModel>(
                it.Previous?.Convert(), it.Current.Convert()),
                e => Logger.Log(e)).ReplayShare(1);
        }

        private void CreateDefault()
        {
            // Loads the stored config, converts it to a model and back, and saves the result.
            // Create sets only ApprovedEventTypes, so the saved config keeps that array alone.
            _ctx.Invoke(() => _confManager.Save(Load().Convert()), e => Logger.Log(e));
        }

        public void SetEventsTypes(EventTypeModels[] etypes)
        {
            // Hands the save to the shared scheduler, with Logger.Log as the error handler.
            _ctx.Invoke(() =>
            {
                var model = new LorvetiaConfigModel(etypes);
                _confManager.Save(model.Convert());
            }, e => Logger.Log(e));
        }

        private LorvetiaConfigModel Load()
        {
            return _confManager.Load().Convert();
        }

        public void Save(LorvetiaConfigModel model)
        {
            _ctx.Invoke(() => _confManager.Save(model.Convert()), e => Logger.Log(e));
        }

        protected override void Dispose(bool disposing)
        {
            // Only the explicit dispose path releases the tracked ConfigManager; the finalizer
            // path does nothing.
            if (!disposing) return;
            Release(_disposables);
        }
    }
}
