/*
 * Immutable pair of a Type and a boolean State, both set only by the constructor.
 */
using System;

namespace Ixnotro.Common.Configs
{
    public class LoadingType
    {
        public LoadingType(Type dataType, bool state)
        {
            DataType = dataType;
            State = state;
        }

        public bool State { get; }
        public Type DataType { get; }
    }
}
