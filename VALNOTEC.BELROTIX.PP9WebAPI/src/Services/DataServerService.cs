/*
 * Connects to the data center named in configuration, finds a data server by connection name and
 * opens a workspace on it by supplying logon, registration and activation callbacks. One static
 * lock makes workspace opening take place one at a time. GetDataServers lists the servers of the
 * same data center as name and description pairs.
 */
using VALNOTEC.ProPricer.Client;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.PP9Services.Exceptions;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public class DataServerService
    {
        /// <summary>
        /// Static, so every instance shares it and workspaces open one at a time.
        /// </summary>
        private static readonly object openWorkspaceLock = new object();

        private IConfiguration Config { get; set; }

        public DataServerService(IConfiguration config)
        {
            this.Config = config;
        }

        public Workspace OpenWorkspace(string connectionName, string username, string password)
        {
            var dataServer = DataCenter.Open(Config.ServerName, Config.ServerPort).DataServers.Find(connectionName);

            if (dataServer == null)
            {
                throw new DataServerNotFoundException(connectionName);
            }

            lock (openWorkspaceLock)
            {
                // Local to each call and captured by the logon callback. The first invocation
                // fills in the credentials and raises the count to 2, so any later invocation
                // throws InvalidLoginException instead of sending the same username and password
                // again.
                var loginCount = 1;

                return dataServer.OpenWorkspace(new LogonInfoProvider(info =>
                {
                    // This check comes before the count check, so an expired password reports
                    // PasswordExpiredException even on a repeat invocation.
                    if (info.PPLogonResult == ProPricer.ServiceModel.PPPasswordValidationResult.ExpiredRequiresChange)
                    {
                        throw new PasswordExpiredException();
                    }

                    if (loginCount > 1)
                    {
                        throw new InvalidLoginException();
                    }

                    loginCount++;
                    
                    info.UserName = username;
                    info.Password = password;
                    info.Type = LogonType.Regular;

                    return true;
                }),
                new RegistrationProvider(reg => 
                {
                    reg.Key = Config.Key;

                    return true;
                }),
                new ActivationProvider((ProPricerActivation activation, ref bool changeKey) => 
                {
                    // The key is never changed here. A workspace that does not need an activation
                    // update is activated online; otherwise its license is refreshed online.
                    changeKey = false;

                    if (!activation.NeedsActivationUpdate)
                    {
                        return activation.ActivateOnline();
                    }
                    else
                    {
                        return activation.RefreshLicenseOnline();
                    }
                }));
            }            
        }

        public IEnumerable<DataServerDTO> GetDataServers()
        {
            // Runs lazily: the data center is opened only when the caller starts enumerating, and
            // each server is mapped as it is reached.
            var dataCenter = DataCenter.Open(Config.ServerName, Config.ServerPort);
            foreach (var dataServer in dataCenter.DataServers)
            {
                yield return CreateDataServerDTO(dataServer);
            }
        }

        private static DataServerDTO CreateDataServerDTO(DataServer dataServer)
        {
            return new DataServerDTO()
            {
                Name = dataServer.Info.Name,
                Description = dataServer.Info.Description
            };
        }
    }
}
