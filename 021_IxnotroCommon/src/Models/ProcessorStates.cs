namespace Ixnotro.Common.Models
{
    /// <summary>
    /// Processor state
    /// </summary>
    public enum ProcessorStates
    {
        /// <summary>
        /// Running is implicitly 1.
        /// </summary>
        Stopped = 0,
        Running
    }
}
