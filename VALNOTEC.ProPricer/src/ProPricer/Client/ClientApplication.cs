/*
 * Connects a client to a data center and describes the failures that can happen along the way.
 * DataCenter.Open builds the client endpoints for a server name and port. It asks the first
 * endpoint that answers for the list of data servers, then asks again for the server version, and
 * rejects a version that differs from the client's. Each reported data server becomes a DataServer
 * in a read-only collection keyed by name without regard to case, and opening a workspace on one
 * hands off to DataServerSession. The remaining types are exceptions: some are raised on the
 * client for an unreachable or incompatible data center, and the rest derive from
 * ServerApplicationException and carry their extra fields through GetObjectData and a matching
 * serialization constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.ServiceModel;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.ServiceModel;
using VALNOTEC.ProPricer.ServiceModel.Security;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Client
{
	public sealed class DataServerSessionClosedException : VALNOTEC.ProPricer.General.ProPricerException
	{
		/// <summary>
		/// The constructor is private, so the Instance field below is the only object of this type
		/// that can exist.
		/// </summary>
		DataServerSessionClosedException()
			: base("Your connection to the application server has been lost.\nPlease close this session and restart PROPRICER.")
		{
		}

		public static readonly DataServerSessionClosedException Instance = new DataServerSessionClosedException();
	}

	[DebuggerDisplay("{ToString(),nq}")]
	public sealed class DataCenter
	{
		/// <summary>
		/// Set once in the constructor and walked in order by both GetDataServers and GetVersion.
		/// </summary>
		VALNOTEC.ProPricer.ServiceModel.DataCenterEndpoint[] serviceEndpoints;

		public override string ToString()
		{
			return string.Format("DataCenter[{0}:{1}]", ServerName, ServerPort);
		}

		/// <summary>
		/// All network work happens in the constructor, so Open either returns a DataCenter whose
		/// version has been checked or throws DataCenterInaccessibleException or
		/// DataCenterCompatibilityException.
		/// </summary>
		public static DataCenter Open(string serverName, int serverPort)
		{
			return new DataCenter(serverName, serverPort);
		}
		DataCenter(string serverName, int serverPort)
		{
			ServerName = serverName;
			ServerPort = serverPort;
			// The endpoints must be assigned before the two calls below, because both iterate
			// serviceEndpoints.
			serviceEndpoints = VALNOTEC.ProPricer.ServiceModel.DataCenterEndpoint.GetClientItems(serverName, serverPort);
			DataServers = new DataServerCollection(this, GetDataServers());
			ServerVersion = GetVersion();
			Version clientVersion = VersionHandler.CurrentVersion;
			if (ServerVersion != clientVersion)
			{
				throw new DataCenterCompatibilityException(clientVersion, ServerVersion);
			}
		}

		/// <summary>
		/// Tries each endpoint in order and returns the first answer. A timeout or communication
		/// error moves on to the next endpoint, and any other exception propagates. With no
		/// endpoints, or when every endpoint fails, it throws DataCenterInaccessibleException
		/// without an inner exception.
		/// </summary>
		VALNOTEC.ProPricer.ServiceModel.DataServerInfo[] GetDataServers()
		{
			foreach (var endpoint in serviceEndpoints)
			{
				IDataCenter channel = ChannelFactory<VALNOTEC.ProPricer.ServiceModel.IDataCenter>.CreateChannel(endpoint.Binding, new EndpointAddress(endpoint.Address));
				try
				{
					return channel.GetDataServers();
				}
				catch (System.TimeoutException)
				{
				}
				catch (System.ServiceModel.CommunicationException)
				{
				}
			}
			throw new DataCenterInaccessibleException(this);
		}

		/// <summary>
		/// Uses the same fallback as GetDataServers, but starts again from the first endpoint, so
		/// the version and the server list can come from different endpoints.
		/// </summary>
		Version GetVersion()
		{
			foreach (var endpoint in serviceEndpoints)
			{
				IDataCenter channel = ChannelFactory<VALNOTEC.ProPricer.ServiceModel.IDataCenter>.CreateChannel(endpoint.Binding, new EndpointAddress(endpoint.Address));
				try
				{
					return channel.GetVersion();
				}
				catch (System.TimeoutException)
				{
				}
				catch (System.ServiceModel.CommunicationException)
				{
				}
			}
			throw new DataCenterInaccessibleException(this);
		}

		public string ServerName
		{
			get;
			private set;
		}
		public int ServerPort
		{
			get;
			private set;
		}
		public Version ServerVersion
		{
			get;
			private set;
		}
		public DataServerCollection DataServers
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// Filled only by its internal constructor and exposes no way to add or remove items
	/// afterwards.
	/// </summary>
	public sealed class DataServerCollection : ICountProvider, IEnumerable<DataServer>
	{
		KeyedSet<string, DataServer> items;

		internal DataServerCollection(DataCenter dataCenter, VALNOTEC.ProPricer.ServiceModel.DataServerInfo[] list)
		{
			this.DataCenter = dataCenter;
			// Keys are compared with OrdinalIgnoreCase, so names such as "Main" and "MAIN" are the
			// same key. The key is each DataServer's IIdProvider Id, which is Info.Name.
			this.items = IdProvider.CreateKeyedSet<string, DataServer>(list.Length, StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < list.Length; i++)
			{
				this.items.Add(new DataServer(dataCenter, list[i]));
			}
		}

		public DataCenter DataCenter
		{
			get;
			private set;
		}
		public int Count { get { return items.Count; } }
		public DataServer this[int index] { get { return items.GetAt(index); } }
		public DataServer this[string name] { get { return items[name]; } }

		/// <summary>
		/// Returns the default, which is null for this class, when the name is absent, whereas the
		/// string indexer leaves a missing name to KeyedSet's indexer.
		/// </summary>
		public DataServer Find(string name)
		{
			return items.Find(name).GetValueOrDefault();
		}

		public IEnumerator<DataServer> GetEnumerator()
		{
			return items.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	[DebuggerDisplay("{ToString(),nq}")]
	public sealed class DataServer : IIdProvider<string>
	{
		public override string ToString()
		{
			return string.Format("DataServer[{0}]", Info.Name);
		}

		internal DataServer(DataCenter dataCenter, VALNOTEC.ProPricer.ServiceModel.DataServerInfo info)
		{
			this.DataCenter = dataCenter;
			Info = info;
		}

		public DataCenter DataCenter
		{
			get;
			private set;
		}
		public VALNOTEC.ProPricer.ServiceModel.DataServerInfo Info
		{
			get;
			private set;
		}
		/// <summary>
		/// Supplies the key used by DataServerCollection, so lookups by name match Info.Name.
		/// </summary>
		string IIdProvider<string>.Id { get { return Info.Name; } }

		/// <summary>
		/// The whole logon, including credentials, registration and activation, is delegated to
		/// DataServerSession.
		/// </summary>
		public Workspace OpenWorkspace(LogonInfoProvider logonInfoProvider, RegistrationProvider registrationProvider, ActivationProvider activationProvider)
		{
			return DataServerSession.OpenWorkspace(this, logonInfoProvider, registrationProvider, activationProvider);
		}
	}

	public sealed class DataCenterInaccessibleException : VALNOTEC.ProPricer.General.ProPricerException
	{
		internal DataCenterInaccessibleException(DataCenter source)
			: this(source, null)
		{
		}
		/// <summary>
		/// The message is built from DataCenter.ToString, for example "DataCenter[host:8080] is not
		/// accessible.".
		/// </summary>
		internal DataCenterInaccessibleException(DataCenter source, Exception innerException)
			: base(source.ToString() + " is not accessible.", innerException)
		{
		}
	}

	public sealed class DataServerInaccessibleException : VALNOTEC.ProPricer.General.ProPricerException
	{
		internal DataServerInaccessibleException(DataServer source)
			: this(source, null)
		{
		}
		internal DataServerInaccessibleException(DataServer source, Exception innerException)
			: base(source.ToString() + " is not accessible.", innerException)
		{
		}
	}

	public sealed class DataCenterCompatibilityException : VALNOTEC.ProPricer.General.ProPricerException
	{
		public Version ClientVersion
		{
			get;
			private set;
		}
		public Version ServerVersion
		{
			get;
			private set;
		}

		internal DataCenterCompatibilityException(Version clientVersion, Version serverVersion)
			: this(clientVersion, serverVersion, null)
		{
		}
		/// <summary>
		/// Version.ToString(4) throws ArgumentException when a version defines fewer than four
		/// components, so both versions must define all four.
		/// </summary>
		internal DataCenterCompatibilityException(Version clientVersion, Version serverVersion, Exception innerException)
			: base(string.Format("Version is not compatible. Client Version: {0}, Server Version: {1}.", clientVersion.ToString(4), serverVersion.ToString(4)), innerException)
		{
			this.ClientVersion = clientVersion;
			this.ServerVersion = serverVersion;
		}
	}

	[Serializable]
	public sealed class DataServerNotFoundException : ServerApplicationException
	{
		public DataServerNotFoundException(string name)
			: this(name, "DataServer '" + name + "' not found.")
		{
		}
		public DataServerNotFoundException(string name, string message)
			: base(name, message)
		{
		}
		private DataServerNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public sealed class DatabaseCompatibilityException : ServerApplicationException
	{
		public string CurrentVersion
		{
			get;
			private set;
		}
		public string ExpectedVersion
		{
			get;
			private set;
		}
		public bool IsDatabaseOlder
		{
			get;
			private set;
		}

		public DatabaseCompatibilityException(string name, string currentVersion, string expectedVersion, bool isDatabaseOlder)
			: base(name)
		{
			CurrentVersion = currentVersion;
			ExpectedVersion = expectedVersion;
			IsDatabaseOlder = isDatabaseOlder;
		}
		/// <summary>
		/// The keys written here must match the ones the serialization constructor below reads
		/// back.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("currentVersion", CurrentVersion);
			info.AddValue("expectedVersion", ExpectedVersion);
			info.AddValue("isDatabaseOlder", IsDatabaseOlder);
		}
		private DatabaseCompatibilityException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			CurrentVersion = info.GetString("currentVersion");
			ExpectedVersion = info.GetString("expectedVersion");
			IsDatabaseOlder = (bool)info.GetBoolean("isDatabaseOlder");
		}
	}

	[Serializable]
	public sealed class DataModelCompatibilityException : ServerApplicationException
	{
		public DataModelCompatibilityException(string name)
			: base(name)
		{
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}
		private DataModelCompatibilityException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public sealed class DatabaseInaccessibleException : ServerApplicationException
	{
		public string DatabaseException
		{
			get;
			private set;
		}

		/// <summary>
		/// Only error.Message is kept, as a string, so the inner exception itself is neither stored
		/// nor serialized; a null error throws NullReferenceException here.
		/// </summary>
		public DatabaseInaccessibleException(string name, Exception error)
			: this(name, "DataServer '" + name + "' database connection failed.")
		{
			DatabaseException = error.Message;
		}
		public DatabaseInaccessibleException(string name, string message)
			: base(name, message)
		{
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("databaseException", DatabaseException);
		}
		private DatabaseInaccessibleException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			DatabaseException = info.GetString("databaseException");
		}
	}

	[Serializable]
	public sealed class DatabaseLockedException : ServerApplicationException
	{
		/// <summary>
		/// No name is passed to the base class.
		/// </summary>
		public DatabaseLockedException()
			: base(null)
		{
		}
		private DatabaseLockedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class UserNotDeletedException : ServerApplicationException
	{
		public EntityId UserId
		{
			get;
			private set;
		}

		public UserNotDeletedException(EntityId userId)
			: base("UserNotDeleted", "This user cannot be deleted.")
		{
			UserId = userId;
		}
		public UserNotDeletedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// UserId travels as its string form, so EntityId.ToString must produce text that the
			// Guid constructor can parse, or deserialization throws FormatException.
			var valueStr = info.GetString("userId");
			var guid = new Guid(valueStr);
			UserId = new EntityId(guid);
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("userId", UserId.ToString());
		}
	}

	[Serializable]
	public sealed class ConcurrentUsersExceededException : ServerApplicationException
	{
		public ConcurrentUsageInfo[] ConcurrentUsers
		{
			get;
			private set;
		}

		public ConcurrentUsersExceededException(Set<ConcurrentUsageInfo> sessions)
			: base("UsersExceeded", "No more seats available.")
		{
			// Stored as an array so that GetObjectData can serialize it as a single value under
			// "ConcurrentUsers".
			ConcurrentUsers = sessions.ToArray();
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("ConcurrentUsers", ConcurrentUsers);
		}
		private ConcurrentUsersExceededException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			ConcurrentUsers = (ConcurrentUsageInfo[]) info.GetValue("ConcurrentUsers", typeof(ConcurrentUsageInfo[]));
		}
	}

	[Serializable]
	public sealed class ConcurrentSessionTypeException : ServerApplicationException
	{
		public string SessionType
		{
			get;
			private set;
		}

		public ConcurrentSessionTypeException(string type)
			: base("SessionTypeDoesntExist", string.Format("Session type [{0}] doesn't exist.", type))
		{
			// A null type passes the string.Format above but throws NullReferenceException at this
			// call.
			SessionType = type.ToString();
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("SessionType", SessionType);
		}
		private ConcurrentSessionTypeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			SessionType = (string)info.GetValue("SessionType", typeof(string));
		}
	}
}
