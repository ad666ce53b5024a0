/*
 * Brand-specific contract that supplies an array of default event type models.
 */
using Ixnotro.Common.Models;

namespace BrandContract
{
    public interface ICoreChannelCofigModelProcessor : IBrandSpecific
    {
        //Дополнительные снимки для детекции
        EventTypeModels[] GetDefaultSnapshots();
    }
}
