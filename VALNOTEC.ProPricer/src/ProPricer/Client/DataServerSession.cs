/*
 * Opens a logged-on session with a data server over a duplex WCF channel, then carries every
 * command, large-object read and chat message for the workspace it returns. The static
 * OpenWorkspace builds an instance, which opens an unsecured channel, checks product registration
 * and activation through caller callbacks, opens the server session and logs on. Logon uses either
 * Windows credentials, which replaces the channel with one on a secure endpoint, or a token
 * exchange that the server drives through LogonStep. The codec field set during regular logon is
 * then passed to each encode and decode of a message body. Server callbacks for modifications, lob
 * requests and chat are forwarded to the DataManager created after logon.
 */
namespace VALNOTEC.ProPricer.Client
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Runtime.ExceptionServices;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using System.Threading.Tasks;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.Core.IO;
    using VALNOTEC.Core.ServiceModel.Channels;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Model;
    using VALNOTEC.ProPricer.Registration;
    using VALNOTEC.ProPricer.ServiceModel;
    using VALNOTEC.ProPricer.ServiceModel.Security;
    using static VALNOTEC.ProPricer.ServiceModel.Security.PPLogon;

    /// <summary>
    /// Multiple concurrency with no synchronization context means server callbacks can run at the
    /// same time on pool threads. Disabling automatic session shutdown keeps the session alive
    /// until Close is called.
    /// </summary>
    [CallbackBehavior(AutomaticSessionShutdown = false, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    internal sealed class DataServerSession : IDataServerClientSession, IDisposable, IDataServerClient, IIdProvider<string>
    {
        #region Fields

        /// <summary>
        /// Built after the registration check and before logon; it is sent with a Windows logon and
        /// handed to ClientHandler for a regular logon, so TryLogon needs it to be set.
        /// </summary>
        private ClientRegistrationInfo clientInfo;
        /// <summary>
        /// Built from the data center's server name and port; OpenServiceChannel tries these in
        /// array order.
        /// </summary>
        private DataServerEndpoint[] serviceEndpoints;
        /// <summary>
        /// The channel in use; TryWindowsLogon swaps it for a secure one, and serviceSession always
        /// reads the proxy from whichever channel is stored here.
        /// </summary>
        private ServiceChannel serviceChannel;
        /// <summary>
        /// Exists only while TryRegularLogon runs, because the server calls back into LogonStep
        /// during the Logon call to exchange tokens.
        /// </summary>
        private ClientHandler logonHandler;
        /// <summary>
        /// Taken from the logon handler after a regular logon; later used to encrypt a new-password
        /// token and to encode and decode message bodies.
        /// </summary>
        private SymmetricAlgorithm codec;
        /// <summary>
        /// Created only after a successful logon; the server callbacks and GetLob use it.
        /// </summary>
        private DataManager dataManager;

        #endregion

        #region Properties

        public DataCenter DataCenter
        {
            get { return this.DataServer.DataCenter; }
        }

        public DataServer DataServer { get; private set; }

        public string Id { get; private set; }

        #endregion

        #region OpenServiceChannel
        
        /// <summary>
        /// A null info selects only non-secure endpoints, and a non-null info selects only secure
        /// ones; the first endpoint that opens is returned. Timeouts and other communication
        /// failures move on to the next endpoint. A security negotiation failure returns null when
        /// credentials were supplied, so the caller can prompt again; without credentials it moves
        /// on to the next endpoint.
        /// </summary>
        private ServiceChannel OpenServiceChannel(VALNOTEC.ProPricer.Data.LogonInfo info)
        {
            bool secure = info != null;

            foreach (var endpoint in serviceEndpoints)
            {
                if (endpoint.IsSecure != secure)
                    continue;

                var serviceChannel = new ServiceChannel(this, endpoint);

                // Explicit credentials are copied only for LogonType.Windows; an integrated logon
                // leaves the user name empty, and that is what ServiceChannel.IsIntegrated checks.
                if (info != null && info.Type == LogonType.Windows)
                {
                    NetworkCredential credential = serviceChannel.ClientCredentials.Windows.ClientCredential;
                    credential.UserName = info.UserName;
                    credential.Password = info.Password;
                }

                try
                {
                    serviceChannel.Open();

                    return serviceChannel;
                }
                catch (System.ServiceModel.Security.SecurityNegotiationException)
                {
                    // SecurityNegotiationException derives from CommunicationException, so its
                    // catch must come before the CommunicationException catch or it would never be
                    // reached.
                    if (info != null)
                        return null;
                }
                catch (System.TimeoutException)
                {
                    continue;
                }
                catch (CommunicationException)
                {
                    continue;
                }
            }

            // Reached when no endpoint with the required security opened, and also when there are
            // no endpoints of that kind.
            throw new DataServerInaccessibleException(this.DataServer);
        }

        /// <summary>
        /// Always resolves through the current channel, so calls made after TryWindowsLogon swaps
        /// channels go to the new one.
        /// </summary>
        private IDataServerSession serviceSession
        {
            get { return serviceChannel.Proxy; }
        }

        #endregion

        /// <summary>
        /// Only stores the server and resolves the endpoint list; no network work happens until
        /// OpenWorkspace.
        /// </summary>
        private DataServerSession(DataServer dataServer)
        {
            this.DataServer = dataServer;
            this.serviceEndpoints = DataServerEndpoint.GetClientItems(
                this.DataCenter.ServerName,
                this.DataCenter.ServerPort);
        }

        /// <summary>
        /// Passed to encode and decode for commands and chat; lob reads in GetStreamCore always
        /// decode with compression off.
        /// </summary>
        private bool compress = true;

        
        /// <summary>
        /// The order of the steps matters. Registration can change the current key, so the client
        /// info that records the key is built afterwards. The session must be open before TryLogon,
        /// because TryLogon queries logon options through it. Returns null when the logon provider
        /// cancels.
        /// </summary>
        private Workspace OpenWorkspace(
            LogonInfoProvider logonInfoProvider,
            RegistrationProvider registrationProvider,
            ActivationProvider activationProvider)
        {
            serviceChannel = OpenServiceChannel(null);
            try
            {
                CheckValidRegistration(registrationProvider, activationProvider);

                // Runs after CheckValidRegistration so that a key newly entered by TryRegister is
                // the one reported to the server.
                CreateClientRegistrationInfo();

                serviceSession.Open(this.DataServer.Info.Name, DataModel.Type);

                VALNOTEC.ProPricer.ServiceModel.SessionLogonInfo logonInfo = TryLogon(logonInfoProvider);
                // A null result means the user cancelled in the logon provider; the session is
                // closed gracefully, the channel is aborted if closing throws, and the caller gets
                // null instead of a workspace.
                if (logonInfo == null)
                {
                    try
                    {
                        serviceSession.Close();
                        serviceChannel.Close();
                    }
                    catch
                    {
                        serviceChannel.Abort();
                    }
                    return null;
                }
                else
                {
                    // The server's session id becomes this object's Id, as required by
                    // IIdProvider.
                    this.Id = logonInfo.SessionId;
                }

                // Server callbacks that reach dataManager depend on this field being set here,
                // after logon has succeeded.
                dataManager = new DataManager(this);

                Workspace result = dataManager.OpenWorkspace();
                result.SetCurrentUser(logonInfo.UserId);

                return result;
            }
            catch (Exception exception)
            {
                // When the server reports a DataServerFault, the session is closed on a
                // best-effort basis and the error carried in the fault detail is thrown in place
                // of the fault; other exceptions are thrown unchanged.
                var faultException = exception as FaultException<DataServerFault>;
                if (faultException != null)
                {
                    try
                    {
                        serviceSession.Close();
                    }
                    catch { }

                    exception = faultException.Detail.Error;

                }

                // The channel is aborted on every failure path, including after a fault has been
                // unwrapped.
                serviceChannel.Abort();

                throw exception;
            }
        }

        /// <summary>
        /// The loop runs until a key is accepted. Counter i counts registration prompts and j
        /// counts activation passes, and each is capped at five. A master key returns at once, and
        /// a registered concurrent key returns unless its expiry date has passed. For other
        /// registered keys, activation is checked and activationProvider is called when needed; a
        /// true result loops again to recheck. Example: the key is not activated and the provider
        /// keeps returning true without activating, so j goes 1 to 5, the loop ends and
        /// MaxActivationAttempts is thrown.
        /// </summary>
        private void CheckValidRegistration(
            RegistrationProvider registrationProvider,
            ActivationProvider activationProvider)
        {
            const int MaxAttempts = 5;

            const int MaxLogons = 5;

            bool logonException = false;

            // The activation branch resets i and the registration branch resets j, so each limit
            // counts only consecutive passes of its own kind.
            int i = 0, j = 0;

            for (; i < MaxAttempts && j < MaxLogons;)
            {
                var regdata = ProPricerRegistrationData.GetRegistrationData();

                // An incorrect system date on a registered installation stops the check before any
                // key is evaluated.
                if (regdata.IsRegistered && regdata.IsSystemDateCorrupted())
                {
                    throw new RegistrationException(MiscTexts.InvalidSystemDate);
                }

                var key = regdata.CurrentKey;

                if (ProPricerProductKey.IsMasterKey(key))
                {
                    return;
                }

                // An unregistered or evaluation key, or a logonException flag set by
                // activationProvider, sends control to the registration branch even when a full
                // key is already registered.
                if (regdata.IsRegistered && !key.IsEvaluation() && !logonException)
                {
                    if (key.IsConcurrent())
                    {
                        if (key.IsExpirationDate())
                        {
                            regdata.CheckStatus();
                            if (regdata.Expired)
                            {
                                throw new RegistrationException(MiscTexts.RegistrationConcurrentExpired);
                            }
                        }

                        return;
                    }
                    else
                    {
                        // Each activation pass counts toward MaxLogons and clears the registration
                        // count.
                        i = 0; j++;

                        var activation = new ProPricerActivation(ProPricerRegistrationData.Paths.LicensePath, key);

                        if (activation.IsActivated)
                        {
                            if (key.IsExpirationDate())
                            {
                                regdata.CheckStatus();
                                if (regdata.Expired)
                                {
                                    // An expired full key gives the provider a chance to renew it:
                                    // true retries the whole check, and false aborts.
                                    if (activationProvider(activation, ref logonException))
                                        continue;
                                    else
                                        throw new ProPricerActivationException(MiscTexts.RegistrationFullExpired);
                                }
                            }

                            // When the key is activated, unexpired and up to date, the check ends
                            // here.
                            if (!activation.NeedsActivationUpdate)
                            {
                                return;
                            }

                            // A true result falls through to another pass of the loop, which
                            // checks activation again.
                            if (!activationProvider(activation, ref logonException))
                            {
                                throw new ProPricerActivationException(MiscTexts.ActivationNotVerified);
                            }
                        }
                        else
                        {
                            // An error code from the activation check is reported immediately,
                            // before the provider is asked.
                            if (activation.LastErrorCode != ActivateLicenseErrorCode.Success)
                            {
                                throw new RegistrationException(string.Format(MiscTexts.ActivationErrorMsg, activation.LastErrorDescription));
                            }

                            if (activationProvider == null)
                            {
                                throw new RegistrationException(MiscTexts.ProductNotActivated);
                            }

                            if (!activationProvider(activation, ref logonException))
                            {
                                throw new RegistrationException(MiscTexts.ProductNotActivated);
                            }
                        }
                    }
                }
                else
                {
                    // The registration branch clears the activation count and the flag that sent
                    // control here.
                    j = 0;

                    logonException = false;

                    if (registrationProvider == null)
                    {
                        throw new RegistrationException(MiscTexts.ProductNotRegistered);
                    }

                    var regInfo = new RegistrationInformation(regdata);

                    bool registered = false;

                    // Prompts until TryRegister succeeds. The failure message is stored in
                    // regInfo.LastError so the next prompt can show it, and the fifth failed
                    // attempt overall throws MaxRegistrationAttempts.
                    while (!registered)
                    {
                        i++;

                        if (!registrationProvider(regInfo))
                        {
                            throw new RegistrationException(MiscTexts.ProductNotRegistered);
                        }

                        try
                        {
                            TryRegister(regdata, regInfo.Key);
                            registered = true;
                            // A newly registered evaluation key ends the check at once; a full key
                            // goes back round the loop so that its activation is checked.
                            if (ProPricerRegistrationData.GetRegistrationData().CurrentKey.IsEvaluation())
                                return;
                        }
                        catch (Exception exception)
                        {
                            regInfo.LastError = exception.Message;
                        }

                        if (!registered && i == MaxAttempts)
                        {
                            throw new RegistrationException(MiscTexts.MaxRegistrationAttempts);
                        }
                    }
                }
            }

            // When the loop ends because j reached five, activation was never confirmed, so the
            // MaxActivationAttempts error is thrown.
            if (j == MaxLogons)
            {
                throw new RegistrationException(MiscTexts.MaxActivationAttempts);
            }
        }

        /// <summary>
        /// Parses the key and rejects it if it is expired or corrupted. Because &amp;&amp; binds
        /// tighter than ||, reuse of the current key is refused for a full key, or for an
        /// evaluation key when the existing registration has expired. Example: with expired
        /// evaluation key E registered, entering E again throws RegistrationKeyAlreadyUsed. If E
        /// were still valid, re-entering it would return without changing anything; any different
        /// key goes to ChangeKey.
        /// </summary>
        private void TryRegister(ProPricerRegistrationData regdata, string key)
        {
            ProPricerProductKey newkey = ProPricerProductKey.GenerateFromKey(key);

            var keyvalidation = new ProPricerKeyValidation();

            var status = keyvalidation.Validate(newkey);

            if (status == VALNOTEC.Registration.Key.ProductKeyStatus.Expired)
            {
                throw new RegistrationException(MiscTexts.RegistrationKeyExpired);
            }

            if (status == VALNOTEC.Registration.Key.ProductKeyStatus.Corrupted)
            {
                throw new RegistrationException(MiscTexts.ValidRegistrationKey);
            }

            if (newkey.IsFull() ||
                newkey.IsEvaluation() && regdata.IsRegistered && regdata.Expired)
            {
                // prevents registration of an used key

                if (regdata.CurrentKey.ToString() == newkey.ToString())
                {
                    throw new RegistrationException(MiscTexts.RegistrationKeyAlreadyUsed);
                }
            }

            if (regdata.CurrentKey.ToString() == newkey.ToString())
            {
                return;
            }

            regdata.ChangeKey(newkey);
        }

        /// <summary>
        /// Gathers machine, user, process, current key and installation id, which are sent to the
        /// server as part of logon.
        /// </summary>
        private void CreateClientRegistrationInfo()
        {
            clientInfo = new ClientRegistrationInfo();

            clientInfo.ComputerName = Environment.MachineName;
            clientInfo.UserName = Environment.UserName;
            clientInfo.ProcessName = GetProcessName();

            var regdata = ProPricerRegistrationData.GetRegistrationData();

            clientInfo.RegistrationKey = regdata.CurrentKey.ToString();
            clientInfo.InstallationId = ProPricerActivation.InstallationID;
        }

        /// <summary>
        /// If reading the executable path throws, an empty name is reported so that logon can still
        /// proceed.
        /// </summary>
        private static string GetProcessName()
        {
            try
            {
                return Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Tries an integrated logon silently first when the server allows it. After that, it needs
        /// a logon provider and interactive permission, and otherwise throws. It returns null when
        /// the provider cancels and throws LogonException once the attempts are used up.
        /// </summary>
        private VALNOTEC.ProPricer.ServiceModel.SessionLogonInfo TryLogon(LogonInfoProvider logonInfoProvider)
        {
            const int MaxLogonAttempts = 3;

            LoginOptions loginOptions = serviceSession.GetLogonOptions();

            var logonInfo = new VALNOTEC.ProPricer.Data.LogonInfo(loginOptions);

            // A zero options value means the server allows no logon type, so the integrated
            // attempt is skipped.
            if ((byte)loginOptions != 0 && loginOptions.AllowIntegrated())
            {
                logonInfo.Type = LogonType.Integrated;

                var sessionLogonInfo = TryWindowsLogon(logonInfo);

                if (sessionLogonInfo != null)
                    return sessionLogonInfo;
            }

            if (logonInfoProvider == null || !loginOptions.AllowInteractive())
            {
                throw new LogonException(logonInfo, MiscTexts.RequiredIntegratedLoginFailed);
            }

            // Three prompts are allowed, but the loop keeps going while the server demands a new
            // password. Example: after three failed regular logons, i is 3 and the loop ends,
            // unless the last result set NewPasswordMode.
            for (int i = 0; i < MaxLogonAttempts || logonInfo.NewPasswordMode; i++)
            {
                if (!logonInfoProvider(logonInfo))
                    return null;

                // A disallowed type, or a blank user name for a non-integrated logon, is skipped
                // without a server call but still uses up an attempt, because continue advances i.
                if (!logonInfo.AllowType(logonInfo.Type))
                    continue;

                if (logonInfo.UserName == string.Empty && logonInfo.Type != LogonType.Integrated)
                    continue;

                // Regular logons use the token exchange; every other type goes through a channel
                // opened with Windows credentials.
                var sessionLogonInfo = logonInfo.Type == LogonType.Regular ?
                    TryRegularLogon(logonInfo) :
                    TryWindowsLogon(logonInfo);

                if (sessionLogonInfo != null)
                    return sessionLogonInfo;
            }

            throw new LogonException(logonInfo, MiscTexts.MaxLoginAttempts);
        }

        /// <summary>
        /// Returns null if the secure channel rejects the credentials. Otherwise the old channel is
        /// aborted and replaced, and the session is opened again on the new channel before WinLogon
        /// sends the client info.
        /// </summary>
        private VALNOTEC.ProPricer.ServiceModel.SessionLogonInfo TryWindowsLogon(VALNOTEC.ProPricer.Data.LogonInfo logonInfo)
        {
            var openedChannel = OpenServiceChannel(logonInfo);
            if (openedChannel == null) return null;

            serviceChannel.Abort();
            serviceChannel = openedChannel;

            serviceSession.Open(this.DataServer.Info.Name, DataModel.Type);

            return serviceSession.WinLogon(clientInfo);
        }

        /// <summary>
        /// A handler is created for each attempt and disposed in finally, so LogonStep works only
        /// during the Logon call below. A new password longer than 30 characters is rejected
        /// locally as TooLong, without contacting the server.
        /// </summary>
        private VALNOTEC.ProPricer.ServiceModel.SessionLogonInfo TryRegularLogon(VALNOTEC.ProPricer.Data.LogonInfo logonInfo)
        {
            this.logonHandler = new ClientHandler(logonInfo.UserName, logonInfo.Password, true, clientInfo);
            try
            {
                if (logonInfo.NewPasswordMode && logonInfo.Password.Length > 30)
                {
                    logonInfo.SetNewPasswordMode(ServiceModel.PPLogonResult.TooLong);
                    return null;
                }

                // In new-password mode, the token is built by encrypting with the codec kept from
                // the earlier logon; otherwise the handler's first token starts an exchange that
                // continues through LogonStep.
                var logonInfoResult = serviceSession.Logon(
                    logonInfo.NewPasswordMode ?
                    PPLogon.CreateToken(logonInfo.Password, this.codec.CreateEncryptor()) :
                    logonHandler.GetToken(null));
                if (logonInfoResult == null)
                    return null;

                if (!logonInfo.NewPasswordMode)
                {
                    // The codec is kept even when the result is not Success; if the server then
                    // demands a password change, the next attempt needs this codec to encrypt the
                    // new password.
                    this.codec = logonHandler.Codec;
                }

                // A non-success result puts logonInfo into new-password mode with its reason and
                // returns null, so TryLogon prompts again.
                if (logonInfoResult.PPLogonResult != ServiceModel.PPLogonResult.Success)
                {
                    logonInfo.SetNewPasswordMode(logonInfoResult.PPLogonResult);

                    logonInfoResult = null;
                }

                return logonInfoResult;
            }
            finally
            {
                DisposeHelper.Dispose(ref this.logonHandler);
            }
        }

        /// <summary>
        /// Called by the server during Logon to continue the token exchange; it depends on
        /// TryRegularLogon having set logonHandler.
        /// </summary>
        Stream IDataServerClient.LogonStep(Stream serverToken)
        {
            return logonHandler.GetToken(serverToken);
        }

        /// <summary>
        /// The only way to create a session; the returned workspace uses this session, which stays
        /// open after logon.
        /// </summary>
        internal static Workspace OpenWorkspace(
            DataServer dataServer,
            LogonInfoProvider logonInfoProvider,
            RegistrationProvider registrationProvider,
            ActivationProvider activationProvider)
        {
            var session = new DataServerSession(dataServer);

            return session.OpenWorkspace(logonInfoProvider, registrationProvider, activationProvider);
        }

        #region ServiceChannel

        /// <summary>
        /// A duplex WCF client whose callbacks are sent to the IDataServerClient passed in; it also
        /// records the local and secure flags of the endpoint it was built from.
        /// </summary>
        private class ServiceChannel : DuplexClientBase<IDataServerSession>, IDisposable
        {
            public ServiceChannel(IDataServerClient client, DataServerEndpoint endpoint)
                : base(client, endpoint.Binding, new EndpointAddress(endpoint.Address))
            {
                this.IsLocal = endpoint.IsLocal;
                this.IsSecure = endpoint.IsSecure;
            }

            public bool IsLocal { get; private set; }

            public bool IsSecure { get; private set; }

            /// <summary>
            /// True for a secure channel opened without an explicit Windows user name.
            /// </summary>
            public bool IsIntegrated
            {
                get { return IsSecure && string.IsNullOrEmpty(this.ClientCredentials.Windows.ClientCredential.UserName); }
            }

            public IDataServerSession Proxy
            {
                get { return this.Channel; }
            }

            /// <summary>
            /// Close can throw on a faulted channel; the exception is swallowed so that disposal
            /// does not throw.
            /// </summary>
            void IDisposable.Dispose()
            {
                try
                {
                    this.Close();
                }
                catch
                {
                }
            }
        }

        #endregion

        #region Close

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Close()
        {
            // Does nothing unless the channel is open; the session is then closed on a best-effort
            // basis, and the channel is disposed even if that close fails.
            if (serviceChannel == null || serviceChannel.State != CommunicationState.Opened)
                return;

            try
            {
                serviceSession.Close();
            }
            catch { }
            finally
            {
                DisposeHelper.Dispose(ref this.serviceChannel);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposing the session just closes it.
        /// </summary>
        void IDisposable.Dispose()
        {
            Close();
        }

        #endregion
        #region on Server Notification

        /// <summary>
        /// Server notification, forwarded to the data manager.
        /// </summary>
        System.Threading.Tasks.Task IDataServerClient.ModificationsAvailable()
        {
            return this.dataManager.ModificationsAvailable();
        }

        #region GetLob

        /// <summary>
        /// The server asks for the content of a temporary lob by handle; the content is encoded
        /// with the session codec and sent back as a GetClientLobResult message.
        /// </summary>
        Message IDataServerClient.GetLob(
            ServiceModel.GetClientLobArgs args)
        {
            var source = this.dataManager.LobStorageManager.GetContent(LobHandle.Temporary(args.handle));

            return MessageHelper.ToMessage(
                DataEncoding.Encode(source, this.codec),
                "GetClientLobResult");
        }

        #endregion //GetLob
        #endregion on Server Notification
        #region Execute

        /// <summary>
        /// Tests only for a null channel; a faulted channel passes this check, and the failure
        /// surfaces when the call is made.
        /// </summary>
        private void EnsureIsOpened()
        {
            if (this.serviceChannel == null)
                throw DataServerSessionClosedException.Instance;
        }

        /// <summary>
        /// Runs after a failed call. If the channel is still Opened, the caller rethrows the
        /// original error. Otherwise the channel is disposed and DataServerSessionClosedException
        /// replaces that error.
        /// </summary>
        private void CheckConnectionStatus()
        {
            if (serviceChannel != null &&
                serviceChannel.State == CommunicationState.Opened)
                return;

            DisposeHelper.Dispose(ref this.serviceChannel);

            throw DataServerSessionClosedException.Instance;
        }

        /// <summary>
        /// Any exception triggers the connection check. Example: a server error on an open channel
        /// is rethrown unchanged, while a faulted channel turns it into the session-closed
        /// exception.
        /// </summary>
        public void Execute(ServerCommand command)
        {
            this.EnsureIsOpened();
            try
            {
                this.ExecuteCore(command);
            }
            catch
            {
                CheckConnectionStatus();
                throw;
            }
        }

        private void ExecuteCore(ServerCommand command)
        {
            // Seven fractional-second digits give sub-millisecond timestamps in the trace lines.
            const string TraceFormat = "yyyy'-'MM'-'dd HH':'mm':'ss'.'fffffff";

            DateTime start = DateTime.UtcNow;
            // The [B] line marks the start of the command; the matching [E] line below adds the
            // elapsed time.
            Trace.WriteLine("[" + start.ToString(TraceFormat) + "] [" + GetName(command.GetType()) + "] [B]");

            Action<Stream> action = new Action<Stream>(command.WriteRequest);

            // The command writes its request into the encoded body. HasResponse picks both the
            // action name and whether the call waits for a reply.
            using (var request = MessageHelper.CreateMessage(
                command.HasResponse ? "SendCommand" : "PostCommand",
                DataEncoding.Encode(action, this.codec, this.compress)))
            {
                if (command.HasResponse)
                {
                    // The response is decoded with the same codec and compression setting used for
                    // the request.
                    using (Message response = this.serviceSession.SendCommand(request))
                        command.ReadResponse(DataEncoding.Decode(MessageHelper.GetBodyStream(response), this.codec, this.compress));
                }
                else
                {
                    this.serviceSession.PostCommand(request);
                }

                // Use of the "using" statement ensures that Dispose()
                // is called, even if there is an exception thrown.
            }

            // No [E] line is written when the call throws, because this code is reached only on
            // success.
            DateTime end = DateTime.UtcNow;
            Trace.WriteLine(string.Format("[{0}] [{1}] [E] [{2}]", end.ToString(TraceFormat), GetName(command.GetType()), end - start));
        }
        #endregion Execute

        #region GetStream
        /// <summary>
        /// Only timeout and communication failures trigger the connection check; other exceptions
        /// propagate untouched.
        /// </summary>
        public Stream GetStream(LobCategory category, EntityId id)
        {
            EnsureIsOpened();
            try
            {
                return GetStreamCore(category, id);
            }
            catch (System.TimeoutException)
            {
                CheckConnectionStatus();
                throw;
            }
            catch (CommunicationException)
            {
                CheckConnectionStatus();
                throw;
            }
        }

        private Stream GetStreamCore(LobCategory category, EntityId id)
        {
            var args = new VALNOTEC.ProPricer.ServiceModel.GetServerLobArgs()
            {
                category = category,
                id = (Guid)id
            };

            var response = this.serviceSession.GetLob(args);

            // Lob bodies are decoded with compression off, unlike command responses.
            return DataEncoding.Decode(MessageHelper.GetBodyStream(response), this.codec, false);
        }
        #endregion
        #region MISC

        /// <summary>
        /// Builds readable names for generic types, recursing into type arguments. Example: for
        /// Dictionary&lt;string, List&lt;int&gt;&gt;, Name is "Dictionary`2"; the text from the
        /// backtick onward is dropped and the arguments are appended to give Dictionary&lt;String,
        /// List&lt;Int32&gt;&gt;.
        /// </summary>
        private static string GetName(Type source)
        {
            string name = source.Name;
            if (!source.IsGenericType)
                return name;

            var builder = new StringBuilder(name);
            var index = name.LastIndexOf('`');
            builder.Remove(index, name.Length - index);

            builder.Append('<');

            var parameters = source.GetGenericArguments();

            for (int i = 0; i < parameters.Length; i++)
            {
                if (i != 0)
                    builder.Append(", ");
                builder.Append(GetName(parameters[i]));
            }
            builder.Append('>');

            return builder.ToString();
        }

        #endregion
        #region ChatSession

        /// <summary>
        /// The server's reply is decoded into a buffer of entity ids.
        /// </summary>
        public DequeBuffer<EntityId> OpenChatSession()
        {
            using (var response = serviceSession.OpenChatSession())
            {
                return ChatSessionData.ReadResponse(DataEncoding.Decode(MessageHelper.GetBodyStream(response), this.codec, compress));
            }
        }

        public void SendChatMessage(ChatMessageData data)
        {
            Action<Stream> writeAction = new Action<Stream>(data.WriteClientRequest);
            using (var request = MessageHelper.CreateMessage("SendChatMessage", DataEncoding.Encode(writeAction, this.codec, this.compress)))
            {
                serviceSession.SendChatMessage(request);
            }
        }

        /// <summary>
        /// The message is disposed once it is decoded. Errors are swallowed so that a bad message
        /// never faults the callback, and a completed task is returned either way.
        /// </summary>
        System.Threading.Tasks.Task IDataServerClient.ReceiveChatMessage(Message source)
        {
            try
            {
                ChatMessageData data;
                using (source)
                {
                    data = ChatMessageData.ReadServerRequest(DataEncoding.Decode(MessageHelper.GetBodyStream(source), this.codec, compress));
                }

                this.dataManager.ReceiveChatMessage(data);
            }
            catch
            {                
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Exceptions from the data manager are swallowed, so the server always gets a completed
        /// task.
        /// </summary>
        System.Threading.Tasks.Task IDataServerClient.UpdateChatUserStatus(EntityId userId, ChatUserStatus status)
        {
            try
            {
                this.dataManager.UpdateChatUserStatus(userId, status);
            }
            catch
            {
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        #endregion

        #region ReadTraceStream

        /// <summary>
        /// Wraps a stream and adds up the bytes actually returned by this Read overload; at end of
        /// stream, Read returns 0 and the count does not change.
        /// </summary>
        private class ReadTraceStream : DelegatingStream
        {
            public long ReadCount { get; private set; }

            public ReadTraceStream(Stream inner)
                : base(inner)
            { }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int result = base.Read(buffer, offset, count);

                ReadCount += result;

                return result;
            }
        }

        #endregion
    }
}
