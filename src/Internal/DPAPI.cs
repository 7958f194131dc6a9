/*
 * Stores a string in a file encrypted with Windows DPAPI, scoped to the current user by default,
 * and reads it back. Protect writes 20 random entropy bytes to a sibling file with an .entropy
 * suffix. Unprotect needs both files and the same scope, so moving or deleting either one makes
 * decryption fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Bunifu.Internal
{
    [DebuggerStepThrough]
    internal static class DPAPI
    {
        internal static void Protect(string plainText, string fileName,
            DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            try
            {
                byte[] entropy = new byte[20];

                using (RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider())
                    provider.GetBytes(entropy);

                File.WriteAllBytes(fileName + ".entropy", entropy);
                File.WriteAllBytes(fileName, ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText),
                entropy, scope));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        internal static string Unprotect(string fileName, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            try
            {
                byte[] entropy = new byte[20];
                // The 20-byte array is replaced by whatever the .entropy file holds, whatever its
                // length.
                entropy = File.ReadAllBytes(fileName + ".entropy");
                byte[] cipher = File.ReadAllBytes(fileName);
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(cipher, entropy, scope));
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
