/*
 * Defines four service states: running, stopped, initial and none.
 */
namespace Ixnotro.Service.Proxy
{
    public enum ServiceStates
    {
        Running,
        Stopped,
        Initial,
        None
    }
}
