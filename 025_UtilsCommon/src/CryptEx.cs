using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Loggers;

namespace Ixnotro.Common.Utils
{
    /// <summary>
    /// AES (CBC, PKCS7) over UTF-8 text. The result is Base64 of a fresh random IV followed by the
    /// cipher text. Callers with a message key pass its MD5 bytes; the others use DefaultKey.
    /// </summary>
    public static class AesCryptEx
    {
        /// <summary>
        /// Placeholder for the product's own key (24 bytes, AES-192).
        /// </summary>
        private static readonly byte[] DefaultKey = Encoding.ASCII.GetBytes("AesCryptExKeyPlaceholder");

        public static string EncryptAes(this string text, byte[] key = null)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key ?? DefaultKey;
                aes.GenerateIV();
                using (var enc = aes.CreateEncryptor())
                {
                    var data = Encoding.UTF8.GetBytes(text);
                    return Convert.ToBase64String(aes.IV.Concat(enc.TransformFinalBlock(data, 0, data.Length)).ToArray());
                }
            }
        }

        public static string DecryptAes(this string text, byte[] key = null)
        {
            var data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = key ?? DefaultKey;
                aes.IV = data.Take(16).ToArray();
                using (var dec = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
        }

        /// <summary>
        /// Null instead of an exception when the text does not decrypt.
        /// </summary>
        public static string DecryptAesSafe(this string text, byte[] key = null)
        {
            try
            {
                return text.DecryptAes(key);
            }
            catch (Exception e)
            {
                e.Log();
                return null;
            }
        }
    }

    public static class EncriptUtils
    {
        /// <summary>
        /// Placeholder for the product's own key; characters 0-15 form the key and 8-15 the IV.
        /// </summary>
        private const string DefaultKey = "EncriptUtilsKeyPlaceholder";

        /// <summary>
        /// TripleDES over UTF-16 text, Base64 result; the same scheme HardwareId encrypts with. An
        /// empty text is returned as it is.
        /// </summary>
        public static string Encrypt(string plainText, string key = DefaultKey)
        {
            if (string.IsNullOrEmpty(plainText)) return plainText;
            using (var tdes = Create(key))
            using (var enc = tdes.CreateEncryptor())
            {
                var data = Encoding.Unicode.GetBytes(plainText);
                return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string cipherText, string key = DefaultKey)
        {
            if (string.IsNullOrEmpty(cipherText)) return cipherText;
            using (var tdes = Create(key))
            using (var dec = tdes.CreateDecryptor())
            {
                var data = Convert.FromBase64String(cipherText);
                return Encoding.Unicode.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static TripleDESCryptoServiceProvider Create(string key)
        {
            if (key.Length < 16) throw new ArgumentException("Private key length must be >= 16!");
            return new TripleDESCryptoServiceProvider
            {
                Key = Encoding.ASCII.GetBytes(key.Substring(0, 16)),
                IV = Encoding.ASCII.GetBytes(key.Substring(8, 8))
            };
        }

        /// <summary>
        /// XORs each character with the key repeated, so applying it twice gives the text back.
        /// </summary>
        public static string FastEncryptDecrypt(string text, string key)
            => new string(text.Select((c, i) => (char)(c ^ key[i % key.Length])).ToArray());
    }

    public static class ArchiverEx
    {
        /// <summary>
        /// Zips every file under the given directories into memory, each under its directory's
        /// name. Files are read with sharing, so open logs are included; a missing directory is
        /// skipped and an unreadable file is logged and skipped.
        /// </summary>
        public static byte[] ArchiveSync(params DirectoryInfo[] dirs)
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (var dir in dirs.Where(d => d.Exists))
                    {
                        foreach (var file in dir.EnumerateFiles("*", SearchOption.AllDirectories))
                        {
                            try
                            {
                                var name = Path.Combine(dir.Name, file.FullName.Substring(dir.FullName.Length).TrimStart('\\', '/'));
                                using (var src = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                                using (var dst = zip.CreateEntry(name).Open())
                                {
                                    src.CopyTo(dst);
                                }
                            }
                            catch (Exception e)
                            {
                                e.Log();
                            }
                        }
                    }
                }
                return ms.ToArray();
            }
        }
    }
}
