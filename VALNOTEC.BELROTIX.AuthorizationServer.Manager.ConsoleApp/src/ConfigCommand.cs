/*
 * Saves the values collected in the command context back to the application settings. Run reads
 * all thirteen values as strings, each under its parameter's Name key. These values were first
 * loaded from the stored settings and then overridden by command-line or prompted input. A fresh
 * AppSettingsManager then receives them in one Update call. Any exception from that step becomes a
 * failed CommandResult instead of propagating.
 */
using System;

using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    internal class ConfigCommand : ICommand
    {
        public ConfigCommand(IServiceProvider serviceProvider)
        {
        }

        public CommandResult Run(ICommandContext context)
        {
            // Each lookup key is the same Name that AppSettingsCommandContext.Initialize and the
            // parameter classes use. A value the user did not change therefore still holds the
            // stored setting.
            var authUrl = context.GetContextData<string>(AuthUrlCommandParameter.Name);
            var appUrl = context.GetContextData<string>(AppUrlCommandParameter.Name);
            var dbType = context.GetContextData<string>(DatabaseTypeCommandParameter.Name);
            var server = context.GetContextData<string>(DatabaseServerNameCommandParameter.Name);
            var db = context.GetContextData<string>(DatabaseNameCommandParameter.Name);
            var isTrusted = context.GetContextData<string>(IsTrustedConnectionCommandParameter.Name);
            var user = context.GetContextData<string>(DatabaseUserCommandParameter.Name);
            var password = context.GetContextData<string>(DatabaseUserPasswordCommandParameter.Name);
            var cPath = context.GetContextData<string>(CertificateFilePathCommandParameter.Name);
            var cPassword = context.GetContextData<string>(CertificateFilePasswordCommandParameter.Name);
            var cStore = context.GetContextData<string>(CertificateStoreNameCommandParameter.Name);
            var cThumb = context.GetContextData<string>(CertificateThumbPrintCommandParameter.Name);
            var lifetime = context.GetContextData<string>(AccessTokenLifetimeCommandParameter.Name);

            try
            {
                var appSettings = new AppSettingsManager();
                // The arguments are matched by position only. Swapping two of these strings would
                // still compile, but it would save the values under the wrong settings.
                appSettings.Update(authUrl, appUrl, dbType, server, db, isTrusted, user, password, cPath, cPassword, cStore, cThumb, lifetime);
                return new CommandResult { Sucess = true };
            }
            catch (Exception ex)
            {
                // The caller receives both the exception and its message. ConsoleCommand.Run
                // passes this result to the controller, which logs Message and returns exit code
                // 1.
                return new CommandResult { Error = ex, Message = ex.Message, Sucess = false };
            }
        }
    }
}
