// Stands in for the PP9 data server's service host (not in the repository): one NetTcp host carrying the data center
// and the unsecured data server endpoint on one listen address (Mono lets only one listener take a port). The secure
// endpoint (Windows transport security) is not served, so the logon options must allow regular logon.
using System;
using System.ServiceModel;

using VALNOTEC.ProPricer.ServiceModel;

namespace PP9DataServer
{
    public static class DataServerHost
    {
        public static ServiceHost Open(DataServerSettings settings)
        {
            DataServerService.Settings = settings;

            var host = new ServiceHost(typeof(DataServerService));
            var binding = Bindings.Create(SecurityMode.None);
            var listenUri = new Uri(Bindings.GetAddress(settings.ServerName, settings.ServerPort, string.Empty));
            host.AddServiceEndpoint(typeof(IDataCenter), binding, Bindings.GetAddress(settings.ServerName, settings.ServerPort, DataCenterEndpoint.Path), listenUri);
            host.AddServiceEndpoint(typeof(IDataServerSession), binding, Bindings.GetAddress(settings.ServerName, settings.ServerPort, DataServerEndpoint.Path), listenUri);
            host.Open();
            return host;
        }
    }
}
