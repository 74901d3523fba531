using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TELLERA.Utils.Registry.Serialization
{
	/// <summary>
	/// A collection of routines for storing and retrieving objects or values
	/// from persistent storages.
	/// </summary>
	public class DataStorage
	{
        private static readonly log4net.ILog s_log = log4net.LogManager.GetLogger(typeof(DataStorage));

        /// <summary>
        /// Encrypts the given string using the RC2 encryption algorithm.
        /// </summary>
        /// <param name="str">The string to encrypt.</param>
        /// <param name="key">The key to use for the algorithm.</param>
        /// <param name="iv">The initialization vector to use for the algorithm.</param>
        /// <returns>Returns the encrypted string.  Returns an empty string if the
        /// string could not be encrypted.</returns>
        public static string Encrypt( string str, byte[] key, byte[] iv )
        {
            // Any failure, including a null str or a key or IV of invalid length, is logged and
            // returns "". A successful result is never empty, because it always contains at least
            // one padded block.
            try
            {
                // Convert the string to an array of bytes in ANSI characters.
                byte[] buf = Encoding.ASCII.GetBytes( str );

                using ( RC2CryptoServiceProvider crypt = new RC2CryptoServiceProvider() )
                {
                    ICryptoTransform xform = crypt.CreateEncryptor( key, iv );
                    
                    MemoryStream mstream = new MemoryStream();
                    CryptoStream cstream = new CryptoStream( mstream, xform,
                        CryptoStreamMode.Write );

                    cstream.Write( buf, 0, buf.Length );
                    // Writes the padded final block. Without this, mstream would be missing the
                    // last block and decryption would fail.
                    cstream.FlushFinalBlock( );

                    // Base64 lets the result be stored as text. Decrypt expects its input in this
                    // form.
                    return Convert.ToBase64String( mstream.ToArray() );
                }
            }
            catch ( Exception err )
            {
                s_log.Warn( "Unable to encrypt text", err );
                return "";
            }
        }

        /// <summary>
        /// Decrpts the given string using the RC2 encryption algorithm.
        /// </summary>
        /// <param name="str">The string encrypted using the RC2 algorithm.</param>
        /// <param name="key">The key to use for the decryption algorithm.</param>
        /// <param name="iv">The initialization vector to use for the algorithm.</param>
        /// <returns>Returns the decrypted string.  Returns an empty string if the
        /// string could not be decrypted.</returns>
        public static string Decrypt( string str, byte[] key, byte[] iv )
        {
            // null or empty input returns "" without using the key.
            if ( str == null || str.Length == 0 )
                return "";

            try
            {
                byte[] buf = Convert.FromBase64String( str );

                using ( RC2CryptoServiceProvider crypt = new RC2CryptoServiceProvider( ) )
                {
                    ICryptoTransform xform = crypt.CreateDecryptor( key, iv );

                    MemoryStream mstream = new MemoryStream( buf, false );
                    CryptoStream cstream = new CryptoStream( mstream, xform,
                        CryptoStreamMode.Read );

                    // With block padding the plaintext is never longer than the ciphertext, so
                    // buf.Length is enough space.
                    byte[] outbuf = new byte[ buf.Length ];
                    int readCount = cstream.Read( outbuf, 0, outbuf.Length );

                    return Encoding.ASCII.GetString( outbuf, 0, readCount );
                }
            }
            catch ( Exception err )
            {
                // Any failure, including input that is not valid Base64, is logged and returns "".
                s_log.Warn( "Unable to decrypt '" + str + "'", err );
                return "";
            }
        }

    }
}
