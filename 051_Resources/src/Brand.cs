/*
 * Wraps the static resource manager behind IBrand, loading resources on construction and
 * forwarding locale changes.
 */
using BrandContract;
using Ixnotro.Resources.Defines;

namespace Resources
{
    public class Brand : IBrand
    {
        public Brand()
        {
            ResourceManager.InitResource();
        }

        public void SetLocale(Ixnotro.Resources.Defines.Locales loc)
        {
            ResourceManager.SetLocale(loc);
        }
    }
}
