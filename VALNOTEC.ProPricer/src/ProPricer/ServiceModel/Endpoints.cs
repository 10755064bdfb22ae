using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace VALNOTEC.ProPricer.ServiceModel
{
	/// <summary>
	/// The endpoint of the data center service at a server address and port.
	/// </summary>
	public sealed class DataCenterEndpoint
	{
		public const string Path = "DataCenter";

		private DataCenterEndpoint(Binding binding, string address)
		{
			Binding = binding;
			Address = address;
		}

		public Binding Binding { get; private set; }

		public string Address { get; private set; }

		public static DataCenterEndpoint[] GetClientItems(string serverName, int serverPort)
		{
			return new[]
			{
				new DataCenterEndpoint(Bindings.Create(SecurityMode.None), Bindings.GetAddress(serverName, serverPort, Path)),
			};
		}
	}

	/// <summary>
	/// The endpoints of the data server sessions at a server address and port, unsecured first:
	/// the unsecured one opens a session and takes regular logons, the secure one (Windows
	/// transport security) takes Windows and integrated logons.
	/// </summary>
	public sealed class DataServerEndpoint
	{
		public const string Path = "DataServer";
		public const string SecurePath = "DataServer/Secure";

		private DataServerEndpoint(Binding binding, string address, bool isSecure, bool isLocal)
		{
			Binding = binding;
			Address = address;
			IsSecure = isSecure;
			IsLocal = isLocal;
		}

		public Binding Binding { get; private set; }

		public string Address { get; private set; }

		public bool IsSecure { get; private set; }

		/// <summary>
		/// The server runs on this machine.
		/// </summary>
		public bool IsLocal { get; private set; }

		public static DataServerEndpoint[] GetClientItems(string serverName, int serverPort)
		{
			bool isLocal = IsLocalServer(serverName);
			return new[]
			{
				new DataServerEndpoint(Bindings.Create(SecurityMode.None), Bindings.GetAddress(serverName, serverPort, Path), false, isLocal),
				new DataServerEndpoint(Bindings.Create(SecurityMode.Transport), Bindings.GetAddress(serverName, serverPort, SecurePath), true, isLocal),
			};
		}

		private static bool IsLocalServer(string serverName)
		{
			if (string.Equals(serverName, "localhost", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(serverName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
				serverName == ".")
				return true;
			IPAddress address;
			return IPAddress.TryParse(serverName, out address) && IPAddress.IsLoopback(address);
		}
	}

	/// <summary>
	/// The binding both sides use: TCP with binary encoding and sizes large enough for whole
	/// proposals.
	/// </summary>
	public static class Bindings
	{
		public static NetTcpBinding Create(SecurityMode securityMode)
		{
			var binding = new NetTcpBinding(securityMode);
			binding.MaxReceivedMessageSize = int.MaxValue;
			binding.MaxBufferSize = int.MaxValue;
			binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
			binding.SendTimeout = TimeSpan.FromMinutes(10);
			binding.ReceiveTimeout = TimeSpan.FromHours(12);
			if (securityMode == SecurityMode.Transport)
				binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
			return binding;
		}

		public static string GetAddress(string serverName, int serverPort, string path)
		{
			return string.Format("net.tcp://{0}:{1}/{2}", serverName, serverPort, path);
		}
	}
}
