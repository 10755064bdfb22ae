/*
 * Runs a two-round challenge–response logon and carries code for both the client and the server.
 * The client sends a user name and a random 128-byte nonce. The server answers with a 128-byte
 * challenge whose first 20 bytes are the password salt and whose remaining bytes are random. Both
 * sides run the password through PBKDF2 with that salt, key an HMAC-SHA256 with the result, and
 * compare the HMAC of challenge plus nonce. From that HMAC both sides also derive an AES codec,
 * which the client uses to encrypt a PPLogonInfo carrying registration data, the password and the
 * encryption choice. Stored passwords use the form that EncodePassword produces: base64 of the
 * salt followed by the derived key.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Runtime.Serialization;

using VALNOTEC.ProPricer.Client;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.ServiceModel;

namespace VALNOTEC.ProPricer.ServiceModel.Security
{
	internal static class PPLogon
	{
		/// <summary>
		/// Sizes in bytes: the challenge holds the salt in its first saltLength bytes, and
		/// keyLength is the PBKDF2 output size.
		/// </summary>
		const int ClientNonceLength = 128;
		const int ServerChallengeLength = 128;
		const int saltLength = 20;
		const int keyLength = 20;
		const int deriveIterations = 8192;

		/// <summary>
		/// Returns base64 of the 20-byte salt followed by the 20-byte derived key, which is 40
		/// bytes and encodes to 56 characters. The server's Authenticate splits this same layout.
		/// </summary>
		internal static string EncodePassword(string plainText, byte[] salt)
		{
			return Convert.ToBase64String
			(
				Concat
				(
					salt, 
					Derive(GetPasswordBytes(plainText), salt)
				)
			);
		}
		internal static byte[] ExtractSalt(string base64SaltPlusPassword)
		{
			byte[] salt = new byte[saltLength];
			// Input that decodes to fewer than 20 bytes makes BlockCopy throw ArgumentException.
			Buffer.BlockCopy(Convert.FromBase64String(base64SaltPlusPassword), 0, salt, 0, salt.Length);
			return salt;
		}
		static byte[] GetPasswordBytes(string password)
		{
			// Both sides must encode the password the same way (UTF-16 little-endian) or the
			// derived keys will differ.
			return Encoding.Unicode.GetBytes(password);
		}
		internal static byte[] GetSalt(RandomNumberGenerator rng)
		{
			byte[] salt = new byte[saltLength];
			rng.GetBytes(salt);
			return salt;
		}

		static Stream CreateToken<T>(T tokenStruct)
		{
			MemoryStream result = new MemoryStream();
			Serialize(tokenStruct, result);
			// Rewound so that the caller reads the token from its start.
			result.Position = 0;
			return result;
		}
		internal static MemoryStream CreateToken<T>(T tokenStruct, ICryptoTransform encryptor)
		{
			MemoryStream result = new MemoryStream();
			// Disposing the CryptoStream writes the final padded block. The result is reached only
			// through the StreamProtector wrapper and is rewound after the using block.
			using (CryptoStream cryptoStream = new CryptoStream(new VALNOTEC.Core.IO.StreamProtector(result), encryptor, CryptoStreamMode.Write))
			{
				Serialize(tokenStruct, cryptoStream);
			}
			result.Position = 0;
			return result;
		}
		static void Serialize<T>(T tokenStruct, Stream stream)
		{
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			bf.Serialize(stream, tokenStruct);
		}

		static T ReadToken<T>(Stream stream)
		{
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			// The binder accepts only the exact type T from T's own assembly; any other type name
			// in the stream throws SerializationException.
			bf.Binder = new TokenBinder<T>();
			object result = bf.Deserialize(stream);
			return (T)result;
		}
		sealed class TokenBinder<T> : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type expected = typeof(T);
				if (typeName == expected.FullName && assemblyName == expected.Assembly.FullName)
				{
					return expected;
				}
				throw new SerializationException();
			}
		}
		internal static T ReadToken<T>(Stream stream, ICryptoTransform decryptor)
		{
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			object result = bf.Deserialize(new CryptoStream(stream, decryptor, CryptoStreamMode.Read));
			return (T)result;
		}

		static byte[] ComputeHash(byte[] serverChallenge, byte[] clientNonce, HMAC passwordHmac)
		{
			// Hashes the challenge first and the nonce second, and both sides call this helper so
			// the order stays the same.
			return passwordHmac.ComputeHash(Concat(serverChallenge, clientNonce));
		}
		static byte[] Concat(byte[] first, byte[] second)
		{
			byte[] result = new byte[first.Length + second.Length];
			Buffer.BlockCopy(first, 0, result, 0, first.Length);
			Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
			return result;
		}
		static HMAC GetPasswordHmac(byte[] password)
		{
			return new HMACSHA256(password);
		}
		static int GetBase64Length(int bytesLength)
		{
			int base64Length = (bytesLength * 8) / 6;
			if (base64Length * 6 / 8 != bytesLength)
			{
				base64Length++;
			}
			return base64Length;
		}
		static byte[] Derive(byte[] password, byte[] salt)
		{
			// Rfc2898DeriveBytes is PBKDF2, using HMAC-SHA1 with this constructor, run for 8192
			// iterations to produce 20 bytes.
			using (Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(password, salt, deriveIterations))
			{
				return rfc2898.GetBytes(keyLength);
			}
		}
		static SymmetricAlgorithm CreateCodec(HMAC password, byte[] serverChallenge, byte[] clientNonce)
		{
			AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
			// The key comes from password.Hash, the HMAC's last computed value, so ComputeHash
			// must run first. The salt here is the nonce followed by the challenge, which is the
			// reverse of the order ComputeHash uses.
			using (Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(password.Hash, Concat(clientNonce, serverChallenge), 1000))
			{
				//configure codec
				aes.Mode = CipherMode.ECB;
				// The key and the IV are read one after the other from the same PBKDF2 output, so
				// the read order must be the same on both sides.
				aes.Key = rfc2898.GetBytes(aes.Key.Length);
				aes.IV = rfc2898.GetBytes(aes.IV.Length);
			}
			return aes;
		}
		
		[Serializable]
		struct ClientToServer0
		{
			string userName;
			byte[] clientNonce;
			/// <summary>
			/// The nonce is filled when the struct is built; a default-constructed ClientToServer0
			/// has a null nonce.
			/// </summary>
			public ClientToServer0(string userName)
			{
				this.userName = userName;
				clientNonce = new byte[ClientNonceLength];
				RandomNumberGenerator.Create().GetBytes(clientNonce);
			}
			public string UserName { get { return userName; } }
			public byte[] ClientNonce { get { return clientNonce; } }
		}
		[Serializable]
		struct ServerToClient0
		{
			byte[] serverChallenge;
			public ServerToClient0(byte[] serverChallenge)
			{
				this.serverChallenge = serverChallenge;
			}
			public byte[] Challenge { get { return serverChallenge; } }
		}
		[Serializable]
		struct ClientToServer1
		{
			public byte[] Response
			{
				get;
				private set;
			}
			public byte[] PPLogonInfoData
			{
				get;
				private set;
			}
			public ClientToServer1(byte[] clientResponse, MemoryStream ppLogonInfo)
				: this()
			{
				Response = clientResponse;
				// GetBuffer returns the MemoryStream's backing array itself, which can be longer
				// than the written data.
				PPLogonInfoData = ppLogonInfo.GetBuffer();
			}
		}
		[Serializable]
		struct PPLogonInfo
		{
			string password;
			public PPLogonInfo(bool requireEncryption, ClientRegistrationInfo clientInfo, string password)
				: this()
			{
				RequireEncryption = requireEncryption;
				ClientInfo = clientInfo;
				this.password = password;
			}
			public bool RequireEncryption
			{
				get;
				private set;
			}
			public ClientRegistrationInfo ClientInfo
			{
				get;
				private set;
			}
			public string Password { get { return password; } }
		}

		// Client-Side
		internal class ClientHandler : IDisposable
		{
			ClientLoginState state;
			ClientToServer0 request;
			SymmetricAlgorithm codec;
			bool requireEncryption;
			ClientRegistrationInfo clientInfo;
			string password;

			enum ClientLoginState
			{
				NonInitialized,
				Initialized,
				RequestedSession,
				SentResponse,
			}

			public ClientHandler(string userName, string password, bool requireEncryption, ClientRegistrationInfo clientInfo)
			{
				request = new ClientToServer0(userName);
				this.password = password;
				this.requireEncryption = requireEncryption;
				this.clientInfo = clientInfo;

				this.state = ClientLoginState.Initialized;
			}

			/// <summary>
			/// Returns null when the client did not ask for encryption, even though a codec was
			/// still created during the logon.
			/// </summary>
			public SymmetricAlgorithm Codec
			{
				get
				{
					if (!requireEncryption)
					{
						return null;
					}
					return codec;
				}
			}

			/// <summary>
			/// The first call ignores inputToken and returns the user name and nonce. The second
			/// call reads the server challenge and returns the proof together with the encrypted
			/// PPLogonInfo. Any further call throws InvalidOperationException.
			/// </summary>
			public Stream GetToken(Stream inputToken)
			{
				Stream outputToken;
				switch (state)
				{
					case ClientLoginState.Initialized:
						{
							outputToken = CreateToken(request);
							state = ClientLoginState.RequestedSession;
							return outputToken;
						}
					case ClientLoginState.RequestedSession:
						{
							byte[] serverChallenge = ReadToken<ServerToClient0>(inputToken).Challenge;
							byte[] salt = new byte[saltLength];
							// The salt is taken from the first 20 challenge bytes, which is where
							// Authenticate places it.
							Buffer.BlockCopy(serverChallenge, 0, salt, 0, salt.Length);
							using (HMAC passwordHmac = GetPasswordHmac(Derive(GetPasswordBytes(password), salt)))
							{
								byte[] clientResponse = ComputeHash(serverChallenge, request.ClientNonce, passwordHmac);
								codec = CreateCodec(passwordHmac, serverChallenge, request.ClientNonce);
								// passwordHmac.Hash holds the value just computed as
								// clientResponse, so the same proof is the one sent.
								outputToken = CreateToken(new ClientToServer1(passwordHmac.Hash, CreateToken(new PPLogonInfo(requireEncryption, clientInfo, password), codec.CreateEncryptor())));
							}
							state = ClientLoginState.SentResponse;
							return outputToken;
						}
					default:
						{
							throw new InvalidOperationException();
						}
				}
			}

			void IDisposable.Dispose()
			{
			}
		}
		// Server-Side
		internal class ServerHandler
		{
			ClientToServer0 request;
			ClientRegistrationInfo clientInfo;
			string password;

			public ServerHandler(Stream initialToken)
			{
				// Reading the first token with the binder limits it to ClientToServer0.
				request = ReadToken<ClientToServer0>(initialToken);
			}

			public string UserName { get { return request.UserName; } }
			public byte[] ClientNonce { get { return request.ClientNonce; } }
			public SymmetricAlgorithm Codec
			{
				get;
				private set;
			}
			public ClientRegistrationInfo ClientInfo
			{
				get
				{
					return clientInfo;
				}
			}
			public string Password { get { return password; } }

			/// <summary>
			/// The password argument is either plain text, which gets a fresh salt on each call, or
			/// the stored base64 form from EncodePassword. The method returns false when the
			/// response is null, has the wrong length, or differs in any byte. On success it sets
			/// ClientInfo and Password from the decrypted PPLogonInfo, and sets Codec only if the
			/// client asked for encryption.
			/// </summary>
			public bool Authenticate(string password, PasswordType passwordType, RequestClientDataDelegate requestClientData)
			{
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				{
					byte[] serverChallenge = new byte[ServerChallengeLength];
					byte[] passwordHash;
					if (passwordType == PasswordType.PlainText)
					{
						byte[] salt = GetSalt(rng);
						Buffer.BlockCopy(salt, 0, serverChallenge, 0, salt.Length);
						passwordHash = Derive(GetPasswordBytes(password), salt);
					}
					else
					{
						// The decoded value must hold at least 40 bytes (salt then key), or
						// BlockCopy throws ArgumentException.
						byte[] endPassword = Convert.FromBase64String(password);
						passwordHash = new byte[keyLength];
						Buffer.BlockCopy(endPassword, 0, serverChallenge, 0, saltLength);
						Buffer.BlockCopy(endPassword, saltLength, passwordHash, 0, passwordHash.Length);
					}

					// Fills challenge bytes 20 through 127, which is 108 random bytes, and leaves
					// the salt in place.
					rng.GetBytes(serverChallenge, saltLength, serverChallenge.Length - saltLength);
					// requestClientData sends the challenge token and must return the client's
					// second token.
					ClientToServer1 clientResponse = ReadToken<ClientToServer1>(requestClientData(CreateToken(new ServerToClient0(serverChallenge))));
					byte[] reportedResponse = clientResponse.Response;
					if (reportedResponse == null) return false;
					using (HMAC passwordHmac = GetPasswordHmac(passwordHash))
					{
						byte[] actualResponse = ComputeHash(serverChallenge, request.ClientNonce, passwordHmac);
						// HMAC-SHA256 yields 32 bytes, so a response of any other length fails
						// before the byte-by-byte comparison.
						if (reportedResponse.Length != actualResponse.Length) return false;
						for (int i = 0; i < reportedResponse.Length; i++)
						{
							if (reportedResponse[i] != actualResponse[i])
							{
								return false;
							}
						}
						// Rebuilt from the same HMAC value, challenge and nonce as the client's
						// codec, so it decrypts the PPLogonInfo the client encrypted.
						SymmetricAlgorithm codec = CreateCodec(passwordHmac, serverChallenge, request.ClientNonce);
						PPLogonInfo info = ReadToken<PPLogonInfo>(new MemoryStream(clientResponse.PPLogonInfoData), codec.CreateDecryptor());
						if (info.RequireEncryption)
						{
							Codec = codec;
						}
						clientInfo = info.ClientInfo;
						this.password = info.Password;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Takes the token the server wants to send and returns the client's reply stream.
		/// </summary>
		public delegate Stream RequestClientDataDelegate(Stream request);
	}
}
