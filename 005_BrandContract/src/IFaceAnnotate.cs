/*
 * Brand-specific contract that builds a caption from a title and a postfix.
 */
namespace BrandContract
{
    public interface IFaceAnnotate : IBrandSpecific
    {
        //Возможность переименовать схему
        string GetCaption(string title, string postfix);
    }
}
