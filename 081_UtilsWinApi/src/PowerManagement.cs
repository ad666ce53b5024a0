using System;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;

namespace UtilsWinApi
{
    /// <summary>
    /// Keeps the machine (and the display) awake until the returned object is disposed. The state
    /// belongs to the calling thread, so dispose on the thread that asked.
    /// </summary>
    public static class PowerManagement
    {
        [Flags]
        private enum ExecutionState : uint
        {
            ES_SYSTEM_REQUIRED = 0x00000001,
            ES_DISPLAY_REQUIRED = 0x00000002,
            ES_CONTINUOUS = 0x80000000
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

        public static IDisposable PreventSleep()
        {
            return Prevent(ExecutionState.ES_CONTINUOUS | ExecutionState.ES_SYSTEM_REQUIRED);
        }

        public static IDisposable PreventDisplayOff()
        {
            return Prevent(ExecutionState.ES_CONTINUOUS | ExecutionState.ES_SYSTEM_REQUIRED |
                           ExecutionState.ES_DISPLAY_REQUIRED);
        }

        private static IDisposable Prevent(ExecutionState state)
        {
            SetThreadExecutionState(state);
            // ES_CONTINUOUS alone clears the requirements set above.
            return Disposable.Create(() => SetThreadExecutionState(ExecutionState.ES_CONTINUOUS));
        }
    }
}
