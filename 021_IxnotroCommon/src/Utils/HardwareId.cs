/*
 * Builds a machine identifier from processor IDs and network adapter MAC addresses read through
 * WMI, encrypts it with TripleDES into Base64, and keeps it as LocationId under
 * HKLM\SOFTWARE\<brandName>. ReadHardwareId computes a fresh id on every call but returns the
 * stored one when it is present and decrypts, so a stored value outlives hardware changes.
 * GetLegacySystemId builds a per-user variant that is not stored.
 */
using Loggers;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using UtilsDisposables;

namespace Ixnotro.Common.Utils
{
    public static class HardwareId
    {
        /// <summary>
        /// A stored value counts as valid when EncriptUtils.Decrypt with the same key string
        /// returns without throwing; the decrypted text is discarded, not compared with the current
        /// hardware.
        /// </summary>
        private static bool Verify(string hardwareId)
        {
            try
            {
                EncriptUtils.Decrypt(hardwareId, "HardwareIdKeyPlaceholder");
                return true;
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            return false;
        }

        public static string ReadHardwareId(string brandName)
        {
            var newHardwareId = GetSystemId();
            return GetFromRegistry(brandName, newHardwareId);
        }

        /// <summary>
        /// Creates the brand subkey on first use. Any exception, such as being unable to open HKLM
        /// for writing, is logged and the fresh id is returned unstored.
        /// </summary>
        private static string GetFromRegistry(string brandName, string newHardwareId)
        {
            try
            {
                var keyName1 = "LocationId";
                const string keyName2 = "SOFTWARE";

                var software = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName2, true);
                if (!software.GetSubKeyNames().Contains(brandName))
                    software.CreateSubKey(brandName).Close();

                var brand = software.OpenSubKey(brandName, true);

                var hardwareId = brand.GetValue(keyName1)?.ToString();

                if (string.IsNullOrWhiteSpace(hardwareId) || !Verify(hardwareId))
                {
                    brand.SetValue(keyName1, newHardwareId);
                    hardwareId = newHardwareId;
                }

                brand.Close();
                software.Close();
                return hardwareId;
            }
            catch (Exception e)
            {
                e.Log();
            }

            return newHardwareId;
        }

        public static string GetSystemId()
        {
            var softwareElements = GetClass("Win32_Processor")
                .Where(m => m.ContainsKey("ProcessorId"), e => e.Log())
                .Select(kv => kv["ProcessorId"], e => e.Log()).ToList();

            var networkElements = GetClass("Win32_NetworkAdapter").Where(m => m.ContainsKey("MACAddress") && m.ContainsKey("PNPDeviceID")).ToList();

            // MACs are chosen by PNPDeviceID prefix with fallback: PCI if any, else USB, else
            // ACPI, duplicates removed. Example: processor "P1" and PCI adapters "M1","M2" give
            // "P1_M1_M2" before encryption.
            var uuids1 = networkElements
                .Where(na => na["PNPDeviceID"].StartsWith("PCI"), e => e.Log()).Select(u => u["MACAddress"], e => e.Log()).Distinct().ToList();

            var uuids2 = networkElements
                .Where(na => na["PNPDeviceID"].StartsWith("USB"), e => e.Log()).Select(u => u["MACAddress"], e => e.Log()).Distinct().ToList();

            var uuids = uuids1.Any() ? uuids1 : uuids2;

            var uuids3 = networkElements
                .Where(na => na["PNPDeviceID"].StartsWith("ACPI"), e => e.Log()).Select(u => u["MACAddress"], e => e.Log()).Distinct().ToList();

            uuids = uuids.Any() ? uuids : uuids3;

            var sw = string.Join("_", softwareElements);
            var uu = string.Join("_", uuids);
            var rn = sw + "_" + uu;

            return Encrypt(rn, "HardwareIdKeyPlaceholder");
        }
        public static string GetLegacySystemId(string name)
        {
            var softwareElements = GetClass("Win32_Processor").Where(m => m.ContainsKey("ProcessorId"), e => e.Log()).Select(kv => kv["ProcessorId"], e => e.Log()).ToList();

            var networkElements = GetClass("Win32_NetworkAdapter").Where(m => m.ContainsKey("MACAddress") && m.ContainsKey("PNPDeviceID")).ToList();
            var uuids1 = networkElements.Where(na => na["PNPDeviceID"].StartsWith("PCI"), e => e.Log()).Select(u => u["MACAddress"], e => e.Log()).Distinct().ToList();
            var uuids2 = networkElements.Where(na => na["PNPDeviceID"].StartsWith("USB"), e => e.Log()).Select(u => u["MACAddress"], e => e.Log()).Distinct().ToList();
            var uuids = uuids1.Any() ? uuids1 : uuids2;

            var sw = string.Join("_", softwareElements);
            var uu = string.Join("_", uuids);
            var rn = sw + "_" + uu;
            // There is no ACPI fallback here, and the caller name and user name are appended, e.g.
            // "P1_M1_name_user".
            rn += "_" + name + "_" + Environment.UserName;
            return Encrypt(rn, "HardwareIdKeyPlaceholder");
        }

        private static string Encrypt(string plainText, string encryptionPrivateKey)
        {
            // The key check comes first, so a short key throws even for empty text; null or empty
            // text is returned unchanged. The key is the first 16 ASCII bytes (two-key TripleDES)
            // and the IV is characters 8–15, matching the 8-byte block.
            if (encryptionPrivateKey.Length < 16) throw new ArgumentException("Private key length must be >= 16!");
            if (String.IsNullOrEmpty(plainText)) return plainText;
            var tdes = new TripleDESCryptoServiceProvider()
            {
                // Note: beware that Unicode strings with ASCII values above 0x7F will encrypt to multiple bytes! You will probably be expecting plain ASCII.
                Key = new ASCIIEncoding().GetBytes(encryptionPrivateKey.Substring(0, 16)),
                IV = new ASCIIEncoding().GetBytes(encryptionPrivateKey.Substring(8, 8))
            };

            return Convert.ToBase64String(EncryptTextToMemory(plainText, tdes.Key, tdes.IV));
        }

        private static System.Collections.Generic.IReadOnlyList<System.Collections.Generic.IReadOnlyDictionary<string, string>> GetClass(string classId)
        {
            // Each object becomes a property-name to string map without null-valued properties,
            // hence the callers' ContainsKey tests; ToList materializes before the searcher is
            // disposed, and a failed query gives an empty list.
            using (var mo = new ManagementObjectSearcher("SELECT * FROM " + classId))
            {
                try
                {
                    return mo.Get().OfType<ManagementObject>().Select(it => it.Properties.OfType<PropertyData>().Where(p => p.Value != null, e => e.Log()).ToDictionary(t => t.Name, v => v.Value.ToString()),
                    e => e.Log()).ToList();
                }
                catch (Exception e)
                {
                    e.Log();
                    return new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>();
                }
            }
        }

        private static byte[] EncryptTextToMemory(string Data, byte[] Key, byte[] IV)
        {
            var mStream = new MemoryStream();

            var cStream = new CryptoStream(mStream, new TripleDESCryptoServiceProvider().CreateEncryptor(Key, IV), CryptoStreamMode.Write);

            // UTF-16 little-endian, two bytes per character; FlushFinalBlock must precede ToArray
            // to write the padded last block. Example: 10 characters give 20 bytes, padded to 24
            // bytes, 32 Base64 characters.
            var toEncrypt = new UnicodeEncoding().GetBytes(Data);

            cStream.Write(toEncrypt, 0, toEncrypt.Length);
            cStream.FlushFinalBlock();

            var ret = mStream.ToArray();

            cStream.Close();
            mStream.Close();

            return ret;
        }
    }
}
