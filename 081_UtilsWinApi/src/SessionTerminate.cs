using System;
using Microsoft.Win32;

namespace UtilsWinApi
{
    /// <summary>
    /// Runs the action when the user logs off or the system shuts down, until disposed.
    /// </summary>
    public sealed class SessionTerminate : IDisposable
    {
        private readonly Action _onTerminate;

        public SessionTerminate(Action onTerminate)
        {
            _onTerminate = onTerminate;
            SystemEvents.SessionEnding += OnSessionEnding;
        }

        private void OnSessionEnding(object sender, SessionEndingEventArgs e)
        {
            _onTerminate();
        }

        public void Dispose()
        {
            SystemEvents.SessionEnding -= OnSessionEnding;
        }
    }
}
