// Stands in for DevExpress.XtraReports.Web.Extensions (DevExpress.XtraReports.Web): the report storage extension the
// application registers globally, and the static services that read it.
using System;
using System.Collections.Generic;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Web.Extensions
{
    public class ReportStorageWebExtension
    {
        /// <summary>The globally registered storage.</summary>
        public static ReportStorageWebExtension Current { get; private set; }

        public static void RegisterExtensionGlobal(ReportStorageWebExtension extension)
        {
            Current = extension;
        }

        public virtual bool CanSetData(string url) => false;

        public virtual byte[] GetData(string url) => throw new NotSupportedException();

        public virtual Dictionary<string, string> GetUrls() => new Dictionary<string, string>();

        public virtual bool IsValidUrl(string url) => false;

        public virtual void SetData(XtraReport report, string url) => throw new NotSupportedException();

        public virtual string SetNewData(XtraReport report, string defaultUrl) => throw new NotSupportedException();
    }

    public static class ReportStorageWebService
    {
        public static bool IsRegister => ReportStorageWebExtension.Current != null;
    }

    public static class ReportStorageService
    {
        public static bool IsValidUrl(string url) => Storage.IsValidUrl(url);

        public static byte[] GetData(string url) => Storage.GetData(url);

        public static Dictionary<string, string> GetUrls() => Storage.GetUrls();

        private static ReportStorageWebExtension Storage =>
            ReportStorageWebExtension.Current ?? throw new InvalidOperationException("No report storage is registered.");
    }
}

namespace DevExpress.XtraReports.Web.Extensions.Native
{
    public class ReportMetadata
    {
        public string ReportUrl { get; set; }
    }
}
