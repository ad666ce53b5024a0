/*
 * Declares an empty class in the types namespace that carries no members.
 */
namespace ValvoNia.Interfaces.Types
{
    public class LicenseDialogResult
    {
    }
}
