/*
 * Declares an empty sealed attribute type that only this assembly can use.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
