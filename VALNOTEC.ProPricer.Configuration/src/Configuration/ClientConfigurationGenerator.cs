/*
 * Writes a client connection file named Default.ppc into a given folder, for callers reached
 * through COM. Each method builds a Client.ClientConfiguration, fills its fields and saves it. Any
 * exception becomes a false result instead of propagating.
 */
using System;
using System.Runtime.InteropServices;

namespace VALNOTEC.ProPricer.Configuration
{
	[Guid("def54ae1-24fb-4e04-903e-98b67e1b1d96")]
	[ComVisible(true)]
	public class ClientConfigurationGenerator
	{
		#region Constructor

		/// <summary>
		/// Constructor of ClientConfigurationGenerator
		/// </summary>
		public ClientConfigurationGenerator()
		{

		}

		#endregion

		public bool Create(string path, string connectionName)
		{
			try
			{
				Client.ClientConfiguration config = new Client.ClientConfiguration();
				config.ConnectionName = connectionName;
				config.SaveToFile(System.IO.Path.Combine(path, "Default.ppc"));
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		public bool CreateWithParams(string path, string connectionName, string port, string serveraddress)
		{
			try
			{
				// Trim('\0') removes NUL characters from both ends of each argument, so "1433\0\0"
				// becomes "1433" before it is parsed.
				string cleanConnectionName = connectionName.Trim('\0');
				string cleanPort = port.Trim('\0');
				string cleanServerAddress = serveraddress.Trim('\0');
				int intPort;
				// An empty or unparsable port falls back to
				// DbConfigurationManager.DefaultServerPort instead of failing the whole call.
				if (!Int32.TryParse(cleanPort, out intPort))
					intPort = DbConfigurationManager.DefaultServerPort;
				Client.ClientConfiguration config = new Client.ClientConfiguration();
				config.ConnectionName = cleanConnectionName;
				config.ServerPort = intPort;
				config.ServerName = cleanServerAddress;
				
				config.SaveToFile(System.IO.Path.Combine(path, "Default.ppc"));
			}
			catch (Exception)
			{
				return false;
			}
			return true;	
		}
	}
}
