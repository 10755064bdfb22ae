// Stands in for DevExpress.XtraReports.Web.ReportDesigner and its DataContracts/Native namespaces
// (DevExpress.XtraReports.Web): the designer's client-side model (report layout, data sources with their field
// lists, storage URLs, handler URIs), the data source field list and the preview of a designed layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.Native.ClientControls;
using DevExpress.XtraReports.Web.ReportDesigner.DataContracts;
using DevExpress.XtraReports.Web.ReportDesigner.Native.DataContracts;
using DevExpress.XtraReports.Web.ReportDesigner.Native.Services;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DevExpress.XtraReports.Web.ReportDesigner
{
    public class ReportDesignerClientSideModelGenerator
    {
        public string GetJsonModelScript(string reportUrl, IDictionary<string, object> dataSources, string controllerUri, string viewerUri, string queryBuilderUri)
        {
            var storage = ReportStorageWebExtension.Current;
            var report = LoadReport(storage, reportUrl);
            var layout = ReportLayoutJsonSerializer.GenerateReportLayoutJson(report, out var refs);

            var model = new JObject
            {
                ["reportUrl"] = reportUrl,
                ["reportModel"] = JToken.Parse(layout),
                ["dataSources"] = new JArray((dataSources ?? new Dictionary<string, object>())
                    .Select(pair => DataSourceSchemaDescriber.Describe(pair.Key, pair.Value))),
                ["dataSourceRefs"] = new JArray(refs.Select(r => new JObject { ["ref"] = r.Value, ["name"] = (r.Key as ObjectDataSource)?.Name })),
                ["reportStorageWebIsRegister"] = storage != null,
                ["reportUrls"] = storage == null ? new JObject() : JObject.FromObject(storage.GetUrls()),
                ["internalUris"] = new JObject
                {
                    ["reportDesigner"] = controllerUri,
                    ["previewUri"] = viewerUri,
                    ["queryBuilder"] = queryBuilderUri
                }
            };
            return model.ToString(Formatting.None);
        }

        private static XtraReport LoadReport(ReportStorageWebExtension storage, string reportUrl)
        {
            if (string.IsNullOrEmpty(reportUrl) || storage == null || !storage.IsValidUrl(reportUrl))
            {
                return new XtraReport();
            }
            var layout = storage.GetData(reportUrl);
            if (layout == null || layout.Length == 0)
            {
                return new XtraReport();
            }
            using (var stream = new MemoryStream(layout))
            {
                return XtraReport.FromStream(stream, true);
            }
        }
    }

    /// <summary>Describes a data source as the designer's field list: fields with their types, nested lists with theirs.</summary>
    public static class DataSourceSchemaDescriber
    {
        public static JObject Describe(string name, object dataSource)
        {
            var data = dataSource is ObjectDataSource ods ? ods.GetDataObject() : dataSource;
            PropertyDescriptorCollection properties = null;
            if (data is ITypedList typed)
            {
                properties = typed.GetItemProperties(null);
            }
            else if (data != null)
            {
                properties = TypeDescriptor.GetProperties(data);
            }
            return new JObject
            {
                ["name"] = name,
                ["fields"] = DescribeFields(data as ITypedList, properties, new List<PropertyDescriptor>())
            };
        }

        private static JArray DescribeFields(ITypedList owner, PropertyDescriptorCollection properties, List<PropertyDescriptor> path)
        {
            var fields = new JArray();
            if (properties == null)
            {
                return fields;
            }
            foreach (PropertyDescriptor property in properties)
            {
                var field = new JObject
                {
                    ["name"] = property.Name,
                    ["displayName"] = property.DisplayName,
                    ["type"] = property.PropertyType.Name
                };
                var isList = typeof(IList).IsAssignableFrom(property.PropertyType) || typeof(ITypedList).IsAssignableFrom(property.PropertyType);
                if (isList && owner != null && path.Count < 8)
                {
                    var accessors = new List<PropertyDescriptor>(path) { property };
                    field["isList"] = true;
                    field["fields"] = DescribeFields(owner, owner.GetItemProperties(accessors.ToArray()), accessors);
                }
                fields.Add(field);
            }
            return fields;
        }
    }
}

namespace DevExpress.XtraReports.Web.ReportDesigner.DataContracts
{
    public class DataSourceRefInfo
    {
        public string Ref { get; set; }

        public string Name { get; set; }
    }
}

namespace DevExpress.XtraReports.Web.ReportDesigner.Native.DataContracts
{
    public class OpenSubreportContract
    {
        public string ReportUrl { get; set; }
    }

    public class OpenSubreportResponse
    {
        public DataSourceRefInfo[] DataSourceRefInfo { get; set; }

        public DataSourceInfo[] DataSources { get; set; }

        public string ReportLayout { get; set; }
    }

    public class DataSourceInfo
    {
        public string Name { get; set; }

        public string Ref { get; set; }

        public string Data { get; set; }
    }

    public static class ContractConverter
    {
        public static DataSourceInfo[] ConvertToContracts(IEnumerable<DataSourceJSContent> contents) =>
            contents.Select(c => new DataSourceInfo { Name = c.Name, Ref = c.Ref, Data = c.Schema.ToString(Formatting.None) }).ToArray();
    }
}

namespace DevExpress.XtraReports.Web.ReportDesigner.Native.Services
{
    public class ReportDataSources
    {
        /// <summary>The report's data sources with their references.</summary>
        public IDictionary<object, string> DataSources { get; set; }

        public DataSourceRefInfo[] DataSourceRefs { get; set; }
    }

    public class DataSourceJSContent
    {
        public string Name { get; set; }

        public string Ref { get; set; }

        public JObject Schema { get; set; }
    }

    public interface IDataSourceFieldListService
    {
        ReportDataSources GetReportDataSources(XtraReport report, IDictionary<object, string> dataSourceRefs, Dictionary<string, object> additionalParameters, bool includeSubreports);
    }

    public class DataSourceFieldListService : IDataSourceFieldListService
    {
        public ReportDataSources GetReportDataSources(XtraReport report, IDictionary<object, string> dataSourceRefs, Dictionary<string, object> additionalParameters, bool includeSubreports)
        {
            // Only ObjectDataSource entries are kept here, and additionalParameters and
            // includeSubreports are ignored. The DevExpress service also covers other data source
            // types, such as SQL data sources.
            var sources = dataSourceRefs.Where(r => r.Key is ObjectDataSource).ToDictionary(r => r.Key, r => r.Value);
            return new ReportDataSources
            {
                DataSources = sources,
                DataSourceRefs = sources.Select(s => new DataSourceRefInfo { Ref = s.Value, Name = ((ObjectDataSource)s.Key).Name }).ToArray()
            };
        }
    }

    public interface IDataSourcesJSContentGenerator
    {
        IList<DataSourceJSContent> Generate(IDictionary<object, string> dataSources);
    }

    public class DataSourcesJSContentGenerator : IDataSourcesJSContentGenerator
    {
        public IList<DataSourceJSContent> Generate(IDictionary<object, string> dataSources) =>
            dataSources.Select(pair =>
            {
                var name = (pair.Key as ObjectDataSource)?.Name;
                JObject schema;
                try
                {
                    schema = ReportDesigner.DataSourceSchemaDescriber.Describe(name, pair.Key);
                }
                catch (MissingMethodException)
                {
                    // a data source type without the constructor values given at design time has no field list
                    schema = new JObject { ["name"] = name, ["fields"] = new JArray() };
                }
                return new DataSourceJSContent { Name = name, Ref = pair.Value, Schema = schema };
            }).ToList();
    }

    public interface IPreviewReportLayoutService
    {
        ReportToPreview InitializePreview(string serializedRequest);
    }

    /// <summary>Opens a layout sent by the designer (XML, base64 encoded) for preview.</summary>
    public class PreviewReportLayoutService : IPreviewReportLayoutService
    {
        private readonly IReportManagementService reportManagementService;

        public PreviewReportLayoutService(IReportManagementService reportManagementService)
        {
            this.reportManagementService = reportManagementService;
        }

        public ReportToPreview InitializePreview(string serializedRequest)
        {
            var request = JObject.Parse(serializedRequest);
            var layout = Convert.FromBase64String((string)request["reportLayout"] ?? string.Empty);
            XtraReport report;
            using (var stream = new MemoryStream(layout))
            {
                report = XtraReport.FromStream(stream, true);
            }
            var reportUrl = report.DisplayName ?? report.Name;
            return new ReportToPreview
            {
                ReportId = reportManagementService.RegisterReport(report, reportUrl, null),
                ReportUrl = reportUrl,
                ParametersInfo = ReportManagementServiceLogic.GetParametersInfo(report, null)
            };
        }
    }
}
