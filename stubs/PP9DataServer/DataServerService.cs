// Stands in for the PP9 data center and data server services (not in the repository): the server side of VALNOTEC.ProPricer's
// VALNOTEC.ProPricer.ServiceModel contract. The data center answers its version and its configured data servers;
// a data server session opens on one of them and logs regular users on through VALNOTEC.ProPricer's PPLogon exchange. The data
// commands of a logged-on session (proposal data, large objects, chat) are not served: this stand-in holds no
// ProPricer database, and answers them with a DataServerFault.
using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;

using VALNOTEC.ProPricer.Client;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.ServiceModel;
using VALNOTEC.ProPricer.ServiceModel.Security;

namespace PP9DataServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
    public sealed class DataServerService : IDataCenter, IDataServerSession
    {
        internal static DataServerSettings Settings;

        private DataServerInfo dataServer;
        private SessionLogonInfo logonInfo;

        #region IDataCenter

        public DataServerInfo[] GetDataServers()
        {
            return Settings.DataServers;
        }

        /// <summary>
        /// The version of this server program; the client accepts only its own version.
        /// </summary>
        public Version GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

        #endregion

        #region IDataServerSession

        public void Open(string dataServerName, DataModelType dataModelType)
        {
            var info = Settings.FindDataServer(dataServerName);
            if (info == null)
            {
                throw Fault(new DataServerNotFoundException(dataServerName));
            }
            dataServer = info;
            logonInfo = null;
        }

        public void Close()
        {
            dataServer = null;
            logonInfo = null;
        }

        public LoginOptions GetLogonOptions()
        {
            EnsureOpened();
            return Settings.LogonOptions;
        }

        /// <summary>
        /// Regular logon: the server's challenge goes back to the client through LogonStep. Null when the user is
        /// unknown or the password does not match.
        /// </summary>
        public SessionLogonInfo Logon(Stream token)
        {
            EnsureOpened();

            var handler = new PPLogon.ServerHandler(token);
            DataServerUser user;
            if (!Settings.Users.TryGetValue(handler.UserName, out user))
            {
                return null;
            }

            var client = OperationContext.Current.GetCallbackChannel<IDataServerClient>();
            if (!handler.Authenticate(user.Password, PasswordType.PlainText, request => client.LogonStep(request)))
            {
                return null;
            }

            logonInfo = new SessionLogonInfo
            {
                SessionId = Guid.NewGuid().ToString(),
                UserId = user.Id,
                PPLogonResult = PPLogonResult.Success,
            };
            return logonInfo;
        }

        /// <summary>
        /// Windows logon comes only on the secure endpoint, which this server does not offer.
        /// </summary>
        public SessionLogonInfo WinLogon(ClientRegistrationInfo clientInfo)
        {
            throw Fault(new NotSupportedException("Windows logon is not offered by this data server."));
        }

        public Message SendCommand(Message request)
        {
            throw Fault(NoDataError());
        }

        public void PostCommand(Message request)
        {
        }

        public Message GetLob(GetServerLobArgs args)
        {
            throw Fault(NoDataError());
        }

        public Message OpenChatSession()
        {
            throw Fault(NoDataError());
        }

        public void SendChatMessage(Message request)
        {
        }

        #endregion

        private void EnsureOpened()
        {
            if (dataServer == null)
            {
                throw Fault(new InvalidOperationException("The session is not opened on a data server."));
            }
        }

        private Exception NoDataError()
        {
            if (logonInfo == null)
            {
                return new InvalidOperationException("The session is not logged on.");
            }
            return new NotSupportedException(string.Format("The data server '{0}' holds no ProPricer database.", dataServer.Name));
        }

        private static FaultException<DataServerFault> Fault(Exception error)
        {
            return new FaultException<DataServerFault>(new DataServerFault(error), error.Message);
        }
    }
}
