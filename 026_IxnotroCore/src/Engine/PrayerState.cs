namespace Ixnotro.Core.Engine
{
    /// <summary>
    /// Only these two states exist, with no separate error state.
    /// </summary>
    public enum PrayerState
    {
        /// <summary>
        /// Состояние когда мы выполняем первичную синхронизацию
        /// </summary>
        Running,
        /// <summary>
        /// Состояние когда мы выполнили первичную синхронизацию и теперь находимся в состоянии подавления повторных обновлений
        /// </summary>
        Idle
    }
}
