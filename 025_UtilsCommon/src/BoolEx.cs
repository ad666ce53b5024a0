using System;

namespace UtilsCommon
{
    public static class BoolEx
    {
        /// <summary>Runs act only when value is true (069 Dispose(disposing) uses it).</summary>
        public static void IfTrue(this bool value, Action act)
        {
            if (value)
            {
                act();
            }
        }
    }
}
