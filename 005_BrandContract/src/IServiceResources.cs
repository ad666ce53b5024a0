/*
 * Contract for a loaded resource set: named values plus typed instance lookup.
 */
using System.Collections.Generic;

namespace BrandContract
{
    public interface IServiceResources
    {
        IReadOnlyDictionary<string, object> ResourceDictionary { get; }
        T GetSpecificInstance<T>();
    }
}
