using System;
using System.Security.Cryptography;
using System.Text;

namespace TELLERA.Utils
{
    /// <summary>
    /// Encrypts a secret for this machine (DPAPI, machine scope) into Base64 text for the registry,
    /// and decrypts it back.
    /// </summary>
    public static class DataProtector
    {
        public static string Encrypt(string plainText)
        {
            byte[] protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(protectedBytes);
        }

        public static string Decrypt(string encryptedText)
        {
            byte[] plainBytes = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), null, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(plainBytes);
        }
    }
}
