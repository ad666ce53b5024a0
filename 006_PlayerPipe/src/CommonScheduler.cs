namespace Player.Pipe
{
    using System.Reactive.Concurrency;
    using System.Threading;

    /// <summary>
    /// Общий (ui thread) планировщик для расчётов
    /// </summary>
    public static class CommonScheduler
    {
        /// <summary>
        /// Текущий (ui thread) планировщик
        /// </summary>
        public static IScheduler Current { get; }

        static CommonScheduler()
        {
            // Captures whatever SynchronizationContext exists when the class is first touched; if
            // that happens off the UI thread or before WPF installs its context, Current is null
            // and scheduling breaks.
            Current = new SynchronizationContextScheduler(System.Threading.SynchronizationContext.Current);
        }
    }
}
