/*
 * Loads the settings already stored on disk into a command context, so that each command parameter
 * starts from the value that is currently configured. The AppSettingsManager is created together
 * with the context. GetPreInitializeMessage reports which configuration file those values come
 * from. Initialize copies each stored value into the context data under the Name key of the
 * matching parameter. Each parameter's GetDefaultValueCore reads that same key back. For this
 * reason ConsoleCommand.Run calls Initialize before it assigns any command-line values.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    public class AppSettingsCommandContext : CommandContext
    {
        /// <summary>
        /// This one read-only instance holds the loaded settings and is the single source for both
        /// methods.
        /// </summary>
        readonly AppSettingsManager CurrentValues = new AppSettingsManager();

        public AppSettingsCommandContext(string commandName) : base(commandName)
        {
        }

        public string GetPreInitializeMessage()
        {
            return $"Configuration file: {CurrentValues.ConfigFilePath}";
        }

        /// <summary>
        /// Each key must be exactly the parameter's Name string. If a key is mismatched, that
        /// parameter's default lookup finds nothing instead of the stored setting.
        /// </summary>
        public override void Initialize()
        {
            SetContextData(AuthUrlCommandParameter.Name, CurrentValues.AuthUrl);
            SetContextData(AppUrlCommandParameter.Name, CurrentValues.RedirectUri);
            SetContextData(DatabaseTypeCommandParameter.Name, CurrentValues.DbType);
            SetContextData(DatabaseServerNameCommandParameter.Name, CurrentValues.ServerName);
            SetContextData(DatabaseNameCommandParameter.Name, CurrentValues.DbName);
            SetContextData(IsTrustedConnectionCommandParameter.Name, CurrentValues.TrustedConn);
            SetContextData(DatabaseUserCommandParameter.Name, CurrentValues.DbaUser);
            SetContextData(DatabaseUserPasswordCommandParameter.Name, CurrentValues.DbaPassword);
            SetContextData(CertificateFilePathCommandParameter.Name, CurrentValues.CFilePath);
            SetContextData(CertificateFilePasswordCommandParameter.Name, CurrentValues.CFilePassword);
            SetContextData(CertificateStoreNameCommandParameter.Name, CurrentValues.CStoreName);
            SetContextData(CertificateThumbPrintCommandParameter.Name, CurrentValues.CThumbPrint);
            SetContextData(AccessTokenLifetimeCommandParameter.Name, CurrentValues.AccessTokenLifetime);
        }
    }
}
