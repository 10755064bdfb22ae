/*
 * Hosts a small IDataCenter service over WCF on a free loopback port and checks that
 * DataCenter.Open refuses a server whose version differs from the client assembly's and opens one
 * whose version matches.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using VALNOTEC.ProPricer.Client;
using VALNOTEC.ProPricer.ServiceModel;
using Xunit;

namespace VALNOTEC.ProPricer.Tests
{
    public class VersionCheckTests
    {
        [Fact]
        public void DataCenterOfAnotherVersionIsRefusedAndOfTheClientsVersionOpened()
        {
            var clientVersion = typeof(DataCenter).Assembly.GetName().Version;
            int port = FreePort();

            // A major version higher than the client's must make Open fail, with the server's
            // version carried in the exception.
            DataCenterService.Version = new Version(clientVersion.Major + 1, 0, 0, 0);
            using (Host(port))
            {
                var error = Assert.Throws<DataCenterCompatibilityException>(() => DataCenter.Open("127.0.0.1", port));
                Assert.Equal(DataCenterService.Version, error.ServerVersion);
            }

            // The service returns the static Version through GetVersion, so setting it before each
            // host decides which version the client sees.
            DataCenterService.Version = clientVersion;
            using (Host(port))
            {
                var dataCenter = DataCenter.Open("127.0.0.1", port);
                Assert.Equal(clientVersion, dataCenter.ServerVersion);
                // GetDataServers always returns one entry, hence a count of 1.
                Assert.Equal(1, dataCenter.DataServers.Count);
            }
        }

        private static ServiceHost Host(int port)
        {
            var host = new ServiceHost(typeof(DataCenterService));
            host.AddServiceEndpoint(typeof(IDataCenter), Bindings.Create(SecurityMode.None), Bindings.GetAddress("127.0.0.1", port, DataCenterEndpoint.Path));
            host.Open();
            return host;
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped at once so the
            // service host can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private sealed class DataCenterService : IDataCenter
        {
            public static Version Version;

            public DataServerInfo[] GetDataServers()
            {
                return new[] { new DataServerInfo { Name = "PP9", Description = "data server" } };
            }

            public Version GetVersion()
            {
                return Version;
            }
        }
    }
}
