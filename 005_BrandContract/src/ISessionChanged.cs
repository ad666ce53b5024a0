/*
 * Brand-specific contract that decides whether a session change should trigger a given action.
 */
using System;
using System.ServiceProcess;

namespace BrandContract
{
    public interface ISessionChanged : IBrandSpecific
    {
        //Нужно ли обрабатывать событие
        void OnSessionChanged(SessionChangeReason reason, Action act);
    }
}
