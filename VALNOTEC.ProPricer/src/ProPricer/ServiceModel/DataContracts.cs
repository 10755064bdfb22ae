using System;
using System.Runtime.Serialization;

using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.ServiceModel
{
	/// <summary>
	/// A data server offered by a data center.
	/// </summary>
	[DataContract(Namespace = ServiceNamespace.Value)]
	public sealed class DataServerInfo
	{
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Description { get; set; }
	}

	/// <summary>
	/// The answer to a logon: the session id and user on success, and the password check result.
	/// </summary>
	[DataContract(Namespace = ServiceNamespace.Value)]
	public sealed class SessionLogonInfo
	{
		[DataMember]
		public string SessionId { get; set; }

		[DataMember]
		public Guid UserId { get; set; }

		[DataMember]
		public PPLogonResult PPLogonResult { get; set; }
	}

	/// <summary>
	/// Who opens a session: machine, user, program and the product registration in use. It is
	/// also carried inside the encrypted logon token, hence serializable.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = ServiceNamespace.Value)]
	public sealed class ClientRegistrationInfo
	{
		[DataMember]
		public string ComputerName { get; set; }

		[DataMember]
		public string UserName { get; set; }

		[DataMember]
		public string ProcessName { get; set; }

		[DataMember]
		public string RegistrationKey { get; set; }

		[DataMember]
		public string InstallationId { get; set; }
	}

	/// <summary>
	/// A large object asked of the server by category and owner id.
	/// </summary>
	[DataContract(Namespace = ServiceNamespace.Value)]
	public sealed class GetServerLobArgs
	{
		[DataMember]
		public LobCategory category;

		[DataMember]
		public Guid id;
	}

	/// <summary>
	/// A temporary large object the server asks of the client by handle.
	/// </summary>
	[DataContract(Namespace = ServiceNamespace.Value)]
	public sealed class GetClientLobArgs
	{
		[DataMember]
		public Guid handle;
	}

	/// <summary>
	/// The fault a data server sends for a failed call; Error is the exception the client raises.
	/// </summary>
	[DataContract(Namespace = ServiceNamespace.Value)]
	public sealed class DataServerFault
	{
		public DataServerFault(Exception error)
		{
			// The error travels as BinaryFormatter bytes, so any serializable exception type
			// reaches the client, which the data contract serializer would refuse.
			using (var stream = new System.IO.MemoryStream())
			{
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, error);
				ErrorData = stream.ToArray();
			}
		}

		[DataMember]
		private byte[] ErrorData { get; set; }

		public Exception Error
		{
			get
			{
				using (var stream = new System.IO.MemoryStream(ErrorData))
					return (Exception)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new Data.Core.DataUnitSerializer.RestrictedBinder(typeof(Exception)) }.Deserialize(stream);
			}
		}
	}

	/// <summary>
	/// Outcome of a password check at logon or on a new password.
	/// </summary>
	[DataContract(Namespace = ServiceNamespace.Value)]
	public enum PPPasswordValidationResult
	{
		[EnumMember] Success = 0,
		[EnumMember] TooLong = 1,
		[EnumMember] ExpiredRequiresChange = 2,
		[EnumMember] ComplexityRequired = 3,
	}

	/// <summary>
	/// A password check result with the rule counts the new password must meet (minimum length,
	/// upper case, lower case, digits and special characters, in this order).
	/// </summary>
	[Serializable]
	[DataContract(Namespace = ServiceNamespace.Value)]
	public sealed class PPLogonResult : IEquatable<PPLogonResult>
	{
		public static readonly PPLogonResult Success = new PPLogonResult(PPPasswordValidationResult.Success, null);

		public static readonly PPLogonResult TooLong = new PPLogonResult(PPPasswordValidationResult.TooLong, null);

		public PPLogonResult(PPPasswordValidationResult result, int[] requiredCounts)
		{
			Result = result;
			RequiredCounts = requiredCounts ?? new int[5];
		}

		[DataMember]
		public PPPasswordValidationResult Result { get; private set; }

		[DataMember]
		public int[] RequiredCounts { get; private set; }

		public bool Equals(PPLogonResult other)
		{
			return !ReferenceEquals(other, null) && Result == other.Result;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as PPLogonResult);
		}

		public override int GetHashCode()
		{
			return Result.GetHashCode();
		}

		public static bool operator ==(PPLogonResult x, PPLogonResult y)
		{
			return ReferenceEquals(x, null) ? ReferenceEquals(y, null) : x.Equals(y);
		}

		public static bool operator !=(PPLogonResult x, PPLogonResult y)
		{
			return !(x == y);
		}
	}
}
