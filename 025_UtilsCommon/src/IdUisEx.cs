/*
 * Derives short string ids. A Guid's text is hashed with SHA-512, and the Base64 hash is cut to
 * eight characters and URI-escaped; a string id only has its dashes swapped for underscores.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace UtilsCommon
{
    public static class IdUisEx
    {
        public static string GenerateId(this Guid source)
        {
            string originalString = source.ToString();
            byte[] source1AsUTF8Bytes = Encoding.UTF8.GetBytes(originalString);

            using (SHA512CryptoServiceProvider sha = new SHA512CryptoServiceProvider())
            {
                string idString = Convert.ToBase64String(sha.ComputeHash(source1AsUTF8Bytes));
                // Escaping matters because Base64 text may contain + and /.
                return Uri.EscapeDataString(idString.Substring(0, 8));
            }
        }

        public static string GenerateId(this string originalString) => originalString.Replace('-', '_');
    }
}
