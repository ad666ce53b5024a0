/*
 * Two-value state of the video pipe process, read through IVideoFlow.ProcessState.
 */
namespace Ixnotro.Core.Engine
{
    public enum PipeProcessState
    {
        Running,
        NotRunning
    }
}
