using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace VALNOTEC.ProPricer.ServiceModel
{
	/// <summary>
	/// The encoding of message bodies: the payload is deflated when asked, then encrypted with
	/// the session codec once logon has set one (a null codec leaves the bytes as they are).
	/// Decoding undoes the two steps in the opposite order.
	/// </summary>
	public static class DataEncoding
	{
		public static Stream Encode(Action<Stream> write, SymmetricAlgorithm codec, bool compress)
		{
			var payload = new MemoryStream();
			if (compress)
			{
				using (var deflate = new DeflateStream(payload, CompressionMode.Compress, leaveOpen: true))
					write(deflate);
			}
			else
			{
				write(payload);
			}
			payload.Position = 0;
			return Encrypt(payload, codec);
		}

		public static Stream Encode(Stream source, SymmetricAlgorithm codec)
		{
			var payload = new MemoryStream();
			source.CopyTo(payload);
			payload.Position = 0;
			return Encrypt(payload, codec);
		}

		public static Stream Decode(Stream body, SymmetricAlgorithm codec, bool compress)
		{
			Stream plain = body;
			if (codec != null)
			{
				var decrypted = new MemoryStream();
				using (var crypto = new CryptoStream(body, codec.CreateDecryptor(), CryptoStreamMode.Read))
					crypto.CopyTo(decrypted);
				decrypted.Position = 0;
				plain = decrypted;
			}
			if (!compress)
				return plain;

			var result = new MemoryStream();
			using (var deflate = new DeflateStream(plain, CompressionMode.Decompress))
				deflate.CopyTo(result);
			result.Position = 0;
			return result;
		}

		private static Stream Encrypt(MemoryStream payload, SymmetricAlgorithm codec)
		{
			if (codec == null)
				return payload;

			var encrypted = new MemoryStream();
			using (var crypto = new CryptoStream(encrypted, codec.CreateEncryptor(), CryptoStreamMode.Write))
				payload.CopyTo(crypto);
			// ToArray still reads the stream the crypto stream closed.
			return new MemoryStream(encrypted.ToArray());
		}
	}
}
