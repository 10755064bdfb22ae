// Stands in for DevExpress.XtraReports.UI.XtraReportBase, XtraReport and DetailReportBand (DevExpress.XtraReports):
// bands, data source, parameters, calculated fields, print events, layout save/load (XML), and a document built
// from the bands, labels and data rows with its pages and HTML/PDF export.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    public abstract class XtraReportBase : Band
    {
        protected XtraReportBase()
        {
            Bands = new BandCollection(this);
        }

        public BandCollection Bands { get; }

        public object DataSource { get; set; }

        public string DataMember { get; set; }

        /// <summary>The row being printed and its properties, set while the document is built.</summary>
        internal object CurrentRow { get; set; }

        internal PropertyDescriptorCollection CurrentRowProperties { get; set; }

        protected internal override IEnumerable<XRControl> GetChildren() => Bands.Cast<XRControl>().Concat(base.GetChildren());

        public object GetCurrentColumnValue(string columnName)
        {
            var descriptor = CurrentRowProperties?.Find(columnName, true);
            if (descriptor != null && CurrentRow != null)
            {
                return descriptor.GetValue(CurrentRow);
            }
            return RootReport?.GetCalculatedFieldValue(CurrentRow, columnName);
        }

        public T GetCurrentColumnValue<T>(string columnName)
        {
            var value = GetCurrentColumnValue(columnName);
            if (value == null || value is DBNull)
            {
                return default(T);
            }
            if (value is T typed)
            {
                return typed;
            }
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(target.IsEnum ? Enum.ToObject(target, Convert.ToInt32(value)) : Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture));
        }

        protected internal override void SaveLayout(XElement element)
        {
            base.SaveLayout(element);
            LayoutXml.Set(element, "DataMember", DataMember);
            LayoutXml.SaveControls(element, "Bands", Bands);
        }

        protected internal override void LoadLayout(XElement element)
        {
            base.LoadLayout(element);
            DataMember = LayoutXml.Get(element, "DataMember");
            Bands.Clear();
            foreach (var band in LayoutXml.LoadControls(element, "Bands"))
            {
                Bands.Add((Band)band);
            }
        }
    }

    public class DetailReportBand : XtraReportBase
    {
        public int Level { get; set; }

        protected internal override void SaveLayout(XElement element)
        {
            base.SaveLayout(element);
            LayoutXml.Set(element, "Level", Level.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        protected internal override void LoadLayout(XElement element)
        {
            base.LoadLayout(element);
            Level = int.Parse(LayoutXml.Get(element, "Level") ?? "0", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class XtraReport : XtraReportBase, ISupportInitialize, IDisposable
    {
        public XtraReport()
        {
        }

        public string DisplayName { get; set; }

        public string Version { get; set; }

        public ParameterCollection Parameters { get; } = new ParameterCollection();

        public CalculatedFieldCollection CalculatedFields { get; } = new CalculatedFieldCollection();

        public ComponentCollection ComponentStorage { get; } = new ComponentCollection();

        public ExportOptions ExportOptions { get; } = new ExportOptions();

        public event EventHandler AfterPrint;

        /// <summary>The pages of the last built document.</summary>
        public PageList Pages { get; } = new PageList();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike DevExpress, where XtraReport derives from
        /// System.ComponentModel.Component and Dispose releases the report's resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>Builds the document from the bands, labels and data rows.</summary>
        public void CreateDocument()
        {
            Pages.Clear();
            foreach (var page in new ReportDocumentBuilder(this).Build())
            {
                Pages.Add(page);
            }
            AfterPrint?.Invoke(this, EventArgs.Empty);
        }

        public void ExportToPdf(Stream stream)
        {
            EnsureDocument();
            PdfDocumentWriter.Write(DisplayName ?? Name, Pages, stream);
        }

        public void ExportToHtml(Stream stream)
        {
            EnsureDocument();
            HtmlDocumentWriter.Write(DisplayName ?? Name, Pages, stream);
        }

        private void EnsureDocument()
        {
            if (Pages.Count == 0)
            {
                CreateDocument();
            }
        }

        internal object GetCalculatedFieldValue(object row, string name)
        {
            var field = CalculatedFields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            return field == null ? null : ReportDocumentBuilder.EvaluateCalculatedField(this, field, row);
        }

        public void SaveLayoutToXml(Stream stream)
        {
            LayoutXml.SaveReport(this, stream);
        }

        public void SaveLayoutToXml(string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                SaveLayoutToXml(stream);
            }
        }

        /// <summary>Loads a report saved by SaveLayoutToXml, as an instance of the class it was saved from when that class can be loaded.</summary>
        public static XtraReport FromStream(Stream stream, bool loadState)
        {
            return LayoutXml.LoadReport(stream);
        }

        protected internal override void SaveLayout(XElement element)
        {
            base.SaveLayout(element);
            LayoutXml.Set(element, "DisplayName", DisplayName);
            LayoutXml.Set(element, "Version", Version);
            LayoutXml.SaveParameters(element, Parameters);
            LayoutXml.SaveItems(element, "CalculatedFields", CalculatedFields, (f, e) =>
            {
                LayoutXml.Set(e, "Name", f.Name);
                LayoutXml.Set(e, "DataMember", f.DataMember);
                LayoutXml.Set(e, "Expression", f.Expression);
                LayoutXml.Set(e, "FieldType", f.FieldType.ToString());
            });
            LayoutXml.SaveComponents(element, ComponentStorage, DataSource);
        }

        protected internal override void LoadLayout(XElement element)
        {
            base.LoadLayout(element);
            DisplayName = LayoutXml.Get(element, "DisplayName");
            Version = LayoutXml.Get(element, "Version");
            Parameters.Clear();
            foreach (var parameter in LayoutXml.LoadParameters(element))
            {
                Parameters.Add(parameter);
            }
            CalculatedFields.Clear();
            foreach (var item in LayoutXml.Items(element, "CalculatedFields"))
            {
                CalculatedFields.Add(new CalculatedField
                {
                    Name = LayoutXml.Get(item, "Name"),
                    DataMember = LayoutXml.Get(item, "DataMember"),
                    Expression = LayoutXml.Get(item, "Expression"),
                    FieldType = (FieldType)Enum.Parse(typeof(FieldType), LayoutXml.Get(item, "FieldType") ?? "None")
                });
            }
            ComponentStorage.Clear();
            DataSource = LayoutXml.LoadComponents(element, ComponentStorage);
        }
    }
}
