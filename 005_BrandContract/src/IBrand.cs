/*
 * Contract for a brand that can switch its resources to a locale.
 */
using Ixnotro.Resources.Defines;

namespace BrandContract
{

    public interface IBrand
    {
        void SetLocale(Locales loc);
    }
}
