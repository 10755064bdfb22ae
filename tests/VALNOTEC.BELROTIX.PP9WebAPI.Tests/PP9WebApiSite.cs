using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using VALNOTEC.BELROTIX.PP9WebAPI.Contract.Errors;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using Xunit;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Tests
{
    /// <summary>
    /// The PP9 data server stand-in and the PP9 Web API site (PP9WebAPI/start.sh: nginx and Mono's FastCGI server), started
    /// once for the tests and stopped after them.
    /// </summary>
    public sealed class PP9WebApiSite : IDisposable
    {
        private const string Port = "18090";
        private const string FastCgiPort = "19090";
        private const string DataServerPort = "18092";

        private readonly string root;
        private readonly string runFolder;
        private readonly Process dataServer;

        public PP9WebApiSite()
        {
            root = FindRepositoryRoot();
            runFolder = Path.Combine(Path.GetTempPath(), "pp9webapi-tests-" + Guid.NewGuid().ToString("N"));

            // Copies of the stand-in and the site, with the data server's port moved off its default (8092) in both.
            var dataServerExe = Path.Combine(runFolder, "PP9DataServer", "PP9DataServer.exe");
            CopyFolder(Path.Combine(root, "stubs", "PP9DataServer", "bin"), Path.GetDirectoryName(dataServerExe));
            var dataServerConfig = ConfigurationManager.OpenExeConfiguration(dataServerExe);
            dataServerConfig.AppSettings.Settings["ServerPort"].Value = DataServerPort;
            dataServerConfig.Save();
            var shippedSite = Path.Combine(root, "VALNOTEC.BELROTIX.PP9WebAPI");
            var site = Path.Combine(runFolder, "site");
            CopyFolder(Path.Combine(shippedSite, "bin"), Path.Combine(site, "bin"));
            File.Copy(Path.Combine(shippedSite, "Global.asax"), Path.Combine(site, "Global.asax"));
            // The port set in Web.config as the PP9 Web API manager writes it.
            var webConfig = new XmlDocument();
            webConfig.Load(Path.Combine(shippedSite, "Web.config"));
            webConfig.SelectSingleNode("/configuration/applicationSettings/VALNOTEC.BELROTIX.PP9WebAPI.Properties.Settings/setting[@name='ServerPort']/value").InnerText = DataServerPort;
            webConfig.Save(Path.Combine(site, "Web.config"));

            DataServerNames = ReadDataServerNames(dataServerExe);
            dataServer = Process.Start(new ProcessStartInfo("mono", "\"" + dataServerExe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            });
            // The first line tells that the server listens.
            dataServer.StandardOutput.ReadLine();

            var start = RunStartScript(site);
            Assert.True(start.Item1 == 0, start.Item2);

            Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + Port + "/"), Timeout = TimeSpan.FromMinutes(5) };
        }

        public HttpClient Client { get; }

        /// <summary>
        /// The data servers configured in the stand-in's settings.
        /// </summary>
        public string[] DataServerNames { get; }

        public Task<HttpResponseMessage> GetAsync(string route, object request)
        {
            return Client.GetAsync(route + "?request=" + Uri.EscapeDataString(CompressionService.Serialize(request)));
        }

        public Task<HttpResponseMessage> PostAsync(string route, object request)
        {
            return Client.PostAsync(route, new StringContent(CompressionService.Serialize(request), Encoding.UTF8, "application/json"));
        }

        /// <summary>
        /// A successful answer: the compressed response, sent by the JSON formatter as a base64 string.
        /// </summary>
        public static async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, response.ReasonPhrase + " " + body);
            return await CompressionService.DecompressAsync<T>(JsonConvert.DeserializeObject<byte[]>(body));
        }

        /// <summary>
        /// A refused request: status 500 with the compressed error collection as the body.
        /// </summary>
        public static async Task<PP9WebApiErrorCollection> ReadErrorsAsync(HttpResponseMessage response)
        {
            Assert.Equal(500, (int)response.StatusCode);
            return await CompressionService.DecompressAsync<PP9WebApiErrorCollection>(await response.Content.ReadAsByteArrayAsync());
        }

        public void Dispose()
        {
            Client?.Dispose();
            RunStartScript("stop");
            if (!dataServer.HasExited)
            {
                dataServer.Kill();
            }
            dataServer.Dispose();
            try
            {
                Directory.Delete(runFolder, true);
            }
            catch (IOException)
            {
            }
        }

        private Tuple<int, string> RunStartScript(string argument)
        {
            var info = new ProcessStartInfo("/bin/sh", "\"" + Path.Combine(root, "VALNOTEC.BELROTIX.PP9WebAPI", "start.sh") + "\" \"" + argument + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["PP9WEBAPI_RUN"] = runFolder;
            info.EnvironmentVariables["PP9WEBAPI_PORT"] = Port;
            info.EnvironmentVariables["PP9WEBAPI_FASTCGI_PORT"] = FastCgiPort;
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return Tuple.Create(process.ExitCode, output);
            }
        }

        private static string[] ReadDataServerNames(string dataServerExe)
        {
            const string prefix = "DataServer:";
            var settings = ConfigurationManager.OpenExeConfiguration(dataServerExe).AppSettings.Settings;
            return settings.AllKeys.Where(key => key.StartsWith(prefix, StringComparison.Ordinal)).Select(key => key.Substring(prefix.Length)).ToArray();
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = to + file.Substring(from.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        private static string FindRepositoryRoot()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(folder.FullName, "VALNOTEC.BELROTIX.PP9WebAPI")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }
    }

    [CollectionDefinition(Name)]
    public sealed class PP9WebApiCollection : ICollectionFixture<PP9WebApiSite>
    {
        public const string Name = "PP9 Web API";
    }
}
