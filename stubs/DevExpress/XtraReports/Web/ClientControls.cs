// Stands in for the client-control plumbing of DevExpress.XtraReports.Web (DevExpress.XtraReports.Web): action
// results written as JSON or files, request reading, the JSON result wrapper, the layout JSON serializer, and the
// URL resolver, localizer and id generator services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using DevExpress.XtraReports.Web.Native.ClientControls.DataContracts;

namespace DevExpress.XtraReports.Web.Native.ClientControls
{
    public abstract class HttpActionResultBase
    {
        protected HttpActionResultBase(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }

        public abstract string ContentType { get; }

        public abstract byte[] GetContent();

        public virtual string FileName => null;

        public async Task ExecuteAsync(HttpResponse response)
        {
            var content = GetContent();
            response.StatusCode = (int)StatusCode;
            response.ContentType = ContentType;
            if (FileName != null)
            {
                response.Headers["Content-Disposition"] = "attachment; filename=\"" + FileName + "\"";
            }
            response.ContentLength = content.Length;
            await response.Body.WriteAsync(content, 0, content.Length);
        }
    }

    public class JsonHttpActionResult<T> : HttpActionResultBase
    {
        public JsonHttpActionResult(JsonResultWrapper<T> value, HttpStatusCode statusCode) : base(statusCode)
        {
            Value = value;
        }

        public JsonResultWrapper<T> Value { get; }

        public override string ContentType => "application/json; charset=utf-8";

        public override byte[] GetContent() => new UTF8Encoding(false).GetBytes(ActionHelper.Write(Value));
    }

    public class FileHttpActionResult : HttpActionResultBase
    {
        private readonly byte[] content;
        private readonly string fileName;

        public FileHttpActionResult(byte[] content, string contentType, string fileName) : base(HttpStatusCode.OK)
        {
            this.content = content;
            this.fileName = fileName;
            ContentType = contentType;
        }

        public override string ContentType { get; }

        public override string FileName => fileName;

        public override byte[] GetContent() => content;
    }

    public static class ActionHelper
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy { ProcessDictionaryKeys = false } },
            NullValueHandling = NullValueHandling.Include
        };

        public static T Read<T>(string serializedRequest)
        {
            if (typeof(T) == typeof(string) && !serializedRequest.TrimStart().StartsWith("\""))
            {
                return (T)(object)serializedRequest;
            }
            return JsonConvert.DeserializeObject<T>(serializedRequest, Settings);
        }

        public static string Write(object value) => JsonConvert.SerializeObject(value, Settings);

        /// <summary>Turns JSON values into plain values (string, long, double, bool, DateTime, object[]).</summary>
        public static object ToPlainValue(object value)
        {
            switch (value)
            {
                case JValue jValue: return ToPlainValue(jValue.Value);
                case long number when number >= int.MinValue && number <= int.MaxValue: return (int)number;
                case JArray array: return array.Select(ToPlainValue).ToArray();
                case JObject obj: return obj.ToString(Formatting.None);
                default: return value;
            }
        }
    }

    /// <summary>Writes a report layout as XML, or as JSON for the designer.</summary>
    public static class ReportLayoutJsonSerializer
    {
        public static void SaveReportLayoutToXML(XtraReport report, Stream stream)
        {
            report.SaveLayoutToXml(stream);
        }

        public static string GenerateReportLayoutJson(XtraReport report, out IDictionary<object, string> dataSourceRefs)
        {
            dataSourceRefs = new Dictionary<object, string>();
            var index = 0;
            foreach (var component in report.ComponentStorage.Concat(new[] { report.DataSource }).Where(c => c != null).Distinct())
            {
                dataSourceRefs[component] = "#Ref-" + (++index);
            }

            using (var stream = new MemoryStream())
            {
                report.SaveLayoutToXml(stream);
                stream.Position = 0;
                var layout = XDocument.Load(stream);
                return JsonConvert.SerializeXNode(layout.Root, Formatting.None, false);
            }
        }
    }
}

namespace DevExpress.XtraReports.Web.Native.ClientControls.DataContracts
{
    public class JsonResultWrapper<T>
    {
        public T Result { get; set; }

        public bool Success { get; set; }

        public string Error { get; set; }
    }
}

namespace DevExpress.XtraReports.Web.Native.ClientControls.Services
{
    public class UrlResolver
    {
        public virtual string Resolve(string url) => url;
    }

    public interface ILocalizerService
    {
        string GetString(string name);
    }

    public class LocalizerService : ILocalizerService
    {
        public string GetString(string name) => name;
    }

    public interface IGuidGenerator
    {
        string GenerateGuid();
    }

    public class GuidGenerator : IGuidGenerator
    {
        public string GenerateGuid() => Guid.NewGuid().ToString("N");
    }
}
