/*
 * Defines three service states: Running, Stopped and Missing, with the default values 0, 1 and 2.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Ixnotro.Service.Manager.ViewModels
{
    public enum ServiceStates
    {
        Running,
        Stopped,
        Missing
    }
}
