using Ixnotro.Common.Utils;

namespace PanelDevices.Config
{
    /// <summary>
    /// Stored device passwords use the same cipher as channel credentials (EncriptUtils).
    /// </summary>
    internal static class PasswordEx
    {
        internal static string Encrypt(this string password) => EncriptUtils.Encrypt(password);

        internal static string Decrypt(this string password) => EncriptUtils.Decrypt(password);
    }
}
