/*
 * Brand-specific contract that turns a given model into a face detection setup.
 */
using Ixnotro.Common.Models;
using VAnalytics.CYVIVIA.Model;

namespace BrandContract
{
    public interface IConfigWizard : IBrandSpecific
    {
        ModelOnvif GetFaceModel(ModelOnvif model);
    }
}
