using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace TELLERA.Recovery.Archive
{
	/// <summary>
	/// A user archive whose messages are encrypted for the customer: each message entry holds a
	/// 16 byte IV and the AES (CBC) encrypted MIME; the entry "&lt;message&gt;.key" beside it holds
	/// the AES key encrypted with the customer's RSA key (base64), which the archive image's private
	/// key decrypts.
	/// </summary>
	public class EncryptedCompressedUserArchive : CompressedUserArchive
	{
		private const string KEY_SUFFIX = ".key";

		public EncryptedCompressedUserArchive( int userId, string fileName, RemoteArchiveImage image ) : base( userId, fileName, image )
		{
		}

		public EncryptedCompressedUserArchive( int userId, string chunkId, string fileName, RemoteArchiveImage image ) : base( userId, chunkId, fileName, image )
		{
		}

		protected override bool IsMessage( string entryName )
		{
			return base.IsMessage( entryName ) && !entryName.EndsWith( KEY_SUFFIX );
		}

		protected override Stream OpenMessage( ZipArchiveEntry entry )
		{
			byte[] key;
			using ( Stream keyStream = GetEntry( entry.FullName + KEY_SUFFIX ).Open() )
			{
				key = Image.PrivateKey.DecryptStream( keyStream );
			}
			if ( key == null )
				throw new ApplicationException( "Unable to decrypt the key of " + entry.FullName );

			Stream encrypted = entry.Open();
			byte[] iv = new byte[16];
			if ( encrypted.Read( iv, 0, iv.Length ) != iv.Length )
				throw new ApplicationException( "Truncated message " + entry.FullName );
			Aes aes = Aes.Create();
			return new CryptoStream( encrypted, aes.CreateDecryptor( key, iv ), CryptoStreamMode.Read );
		}
	}
}
