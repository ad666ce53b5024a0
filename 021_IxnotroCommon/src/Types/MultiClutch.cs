/*
 * Keeps one-shot flags per Guid: Arm sets a flag, and Armed reports it and clears it, so each
 * arming is seen only once.
 */
using System;
using System.Collections.Generic;

namespace Ixnotro.Common.Types
{
    public class MultiClutch
    {
        private readonly HashSet<Guid> _armed= new HashSet<Guid>();
        /// <summary>
        /// Example: calling Arm(id) twice and then Armed(id) gives true, and a second Armed(id)
        /// gives false, because the set holds each id once.
        /// </summary>
        public bool Armed(Guid id)
        {
            if (_armed.Contains(id))
            {
                _armed.Remove(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Arms before running func, so an Armed check inside func already sees the id.
        /// </summary>
        public T Do<T>(Guid id, Func< T > func)
        {
            Arm(id);
            return func.Invoke();
        }

        public T Do<T>(Guid id, T ret)
        {
            Arm(id);
            return ret;
        }

        public void Arm(Guid id, Action act)
        {
            Arm(id);
            act.Invoke();
        }
        public void Arm(Guid id)
        {
            _armed.Add(id);
        }

    }
}
