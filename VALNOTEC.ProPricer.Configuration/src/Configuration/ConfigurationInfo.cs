/*
 * Exposes to COM how many data servers the DbConfigurationManager singleton holds.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime;

namespace VALNOTEC.ProPricer.Configuration
{
	[Guid("174e44a9-b527-4009-8749-76627d8c2ecf")]
	[ComVisible(true)]
	public class ConfigurationInfo
	{
		private int connectionsCount;

		public ConfigurationInfo()
		{
			// The count is read once at construction, so later changes to the server list do not
			// show in ConnectionsCount.
			connectionsCount = DbConfigurationManager.GetInstance().DataServers.Count;
		}

		public int ConnectionsCount
		{
			get { return connectionsCount; }
		}
	}
}
