using Bunifu.Internal;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Bunifu.Framework.Lib
{
    /// <summary>
    /// Reads and writes the license file: the binary-serialized LicenseObject, protected with
    /// DPAPI. The ".entropy" companion file lies beside it.
    /// </summary>
    internal static class BunifuEncrypt
    {
        /// <summary>
        /// Throws when the file or its entropy is missing, unreadable or has been tampered with.
        /// </summary>
        internal static LicenseObject GetLicense(string path)
        {
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(DPAPI.Unprotect(path))))
                return (LicenseObject)new BinaryFormatter().Deserialize(stream);
        }

        /// <summary>
        /// LocalMachine protects the file for every user of this machine, else only the current
        /// user can read it.
        /// </summary>
        internal static void GenerateLicense(string path, LicenseObject license, bool LocalMachine)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, license);
                DPAPI.Protect(Convert.ToBase64String(stream.ToArray()), path,
                    LocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);
            }
        }
    }
}
