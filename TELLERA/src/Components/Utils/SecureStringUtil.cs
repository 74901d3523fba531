using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Additional Utilities for the SecureString Class
    /// </summary>
    public static class SecureStringUtil
    {
        #region Web Config Values

        /// <summary>
        /// Some Random Text that is used to help encrypt the string
        /// </summary>
        private static readonly byte[] _entropy = Encoding.Unicode.GetBytes("<ENTROPY_PLACEHOLDER>");

        #endregion

        #region SecureString Utilities

        /// <summary>
        /// Encrypts a Secure String
        /// </summary>
        /// <param name="input">The Secure String input</param>
        /// <returns>A Base64 String containing the Encrypted Value</returns>
        public static string EncryptString(SecureString input)
        {
            // The key is bound to the current Windows user, so only that user can decrypt the
            // result, and the same entropy bytes must be supplied to Unprotect.
            byte[] encryptedData = ProtectedData.Protect(
                Encoding.Unicode.GetBytes(ToInsecureString(input)),
                _entropy,
                DataProtectionScope.CurrentUser);

            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Decrypts the issues SecureString
        /// </summary>
        /// <param name="encryptedData">The Base64 encoded encrypted text</param>
        /// <returns>An empty SecureString on Failure, the Decrypted SecureString on Success</returns>
        public static SecureString DecryptString(string encryptedData)
        {
            // Any failure, including bad Base64, a null input, another user's data or different
            // entropy, yields an empty SecureString and no exception, so callers cannot tell a
            // failure apart from an empty secret.
            try
            {
                byte[] decryptedData = ProtectedData.Unprotect(
                    Convert.FromBase64String(encryptedData),
                    _entropy,
                    DataProtectionScope.CurrentUser);

                return ToSecureString(Encoding.Unicode.GetString(decryptedData));
            }
            catch
            {
                return new SecureString();
            }
        }

        /// <summary>
        /// Converts a non secure string into a secure string
        /// </summary>
        /// <param name="input">A System.String object</param>
        /// <returns>The read-only SecureString</returns>
        public static SecureString ToSecureString(string input)
        {
            SecureString secure = new SecureString();
            foreach (char c in input)
            {
                secure.AppendChar(c);
            }
            // Locked so callers cannot change the returned secret.
            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// Converts a secure string into a non secure string
        /// </summary>
        /// <param name="input">A SecureString object</param>
        /// <returns>The plain System.String value</returns>
        public static string ToInsecureString(SecureString input)
        {
            string returnValue = string.Empty;
            // The unmanaged copy is zeroed and freed in the finally block even if the copy fails;
            // the returned string is still plain managed text.
            IntPtr ptr = Marshal.SecureStringToBSTR(input);

            try
            {
                returnValue = Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(ptr);
            }

            return returnValue;
        }

        #endregion
    }
}
