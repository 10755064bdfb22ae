using System;
using System.ServiceModel;

namespace VALNOTEC.ProPricer.ServiceModel
{
	/// <summary>
	/// The data center of a PP9 server: the version it runs and the data servers it offers.
	/// </summary>
	[ServiceContract(Namespace = ServiceNamespace.Value)]
	public interface IDataCenter
	{
		[OperationContract]
		DataServerInfo[] GetDataServers();

		[OperationContract]
		Version GetVersion();
	}

	internal static class ServiceNamespace
	{
		public const string Value = "http://valnotec.com/ProPricer/ServiceModel";
	}
}
