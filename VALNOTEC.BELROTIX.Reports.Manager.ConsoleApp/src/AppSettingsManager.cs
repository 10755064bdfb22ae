using System.IO;
using VALNOTEC.BELROTIX.Configuration.Json;

namespace VALNOTEC.BELROTIX.Reports.Configuration
{
    public class AppSettingsManager
    {
        //***This class manages appsettings.json configuration file of the Reports Server***

        #region private properties
        private static readonly string JPathCors = "Host.Cors.";
        private static readonly string JPathDataSource = "DataSource.";
        private static readonly string ConfigFilename = "appsettings.json";
        #endregion

        #region public properties
        public string ConfigFilePath
        {
            get
            {
                return Path.Combine(Directory.GetCurrentDirectory(), ConfigFilename);
            }
        }
        public string AppUrl
        {
            get
            {
                return ConfigFile.GetSetting(JPathCors, "AllowOrigin[0]");
            }
            set
            {
                ConfigFile.SetSetting(JPathCors, "AllowOrigin[0]", value);
            }
        }
        public string WebAPIUrl
        {
            get
            {
                return ConfigFile.GetSetting(JPathDataSource, "WebApiUrl");
            }
            set
            {
                ConfigFile.SetSetting(JPathDataSource, "WebApiUrl", value);
            }
        }
        #endregion

        private JsonConfigManager ConfigFile { get; set; }

        public AppSettingsManager()
        {
            ConfigFile = new JsonConfigManager(ConfigFilePath);
        }

        public void Update(string appUrl, string webApiUrl)
        {
            AppUrl = appUrl;
            WebAPIUrl = webApiUrl;
            ConfigFile.Save();
        }
    }
}
