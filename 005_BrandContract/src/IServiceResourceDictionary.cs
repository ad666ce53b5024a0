using System.Collections.Generic;

namespace BrandContract
{
    /// <summary>
    /// Callers only read through this contract; values are untyped objects, so each entry needs a
    /// cast.
    /// </summary>
    public interface IServiceResourceDictionary
    {
        /// <summary>
        /// Merges the ResourceDictionary from the provider into the main ResourceDictionary of the service.
        /// Or gets it from some other arbitrary source.
        /// </summary>
        /// <remarks>
        /// Allows the UI layer to extend the ResourceDictionary at runtime.
        /// </remarks>
        IReadOnlyDictionary<string, object> ResourceDictionary { get; }
    }
}
