// Stands in for the XML layout serializer of DevExpress.XtraReports (report .repx/XML layouts): writes and reads what
// the report object model holds (the report class, bands, controls, bindings, parameters, calculated fields and
// object data sources). Runtime data objects are not part of a layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using ObjectBindingParameter = DevExpress.DataAccess.ObjectBinding.Parameter;
using ReportParameter = DevExpress.XtraReports.Parameters.Parameter;

namespace DevExpress.XtraReports.Native
{
    public static class LayoutXml
    {
        public const string RootName = "XtraReportsLayoutSerializer";

        public static void SaveReport(XtraReport report, Stream stream)
        {
            var root = new XElement(RootName);
            Set(root, "ControlType", TypeName(report.GetType()));
            report.SaveLayout(root);
            new XDocument(root).Save(stream);
        }

        public static XtraReport LoadReport(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            if (root == null || root.Name.LocalName != RootName)
            {
                throw new InvalidDataException("The stream does not hold a report layout.");
            }
            var type = FindType(Get(root, "ControlType"));
            var report = type != null && typeof(XtraReport).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null
                ? (XtraReport)Activator.CreateInstance(type)
                : new XtraReport();
            report.LoadLayout(root);
            return report;
        }

        public static XElement SaveControl(XRControl control, string elementName = "Item")
        {
            var element = new XElement(elementName);
            Set(element, "ControlType", TypeName(control.GetType()));
            control.SaveLayout(element);
            return element;
        }

        public static XRControl LoadControl(XElement element, XRControl target = null)
        {
            if (target == null)
            {
                var type = FindType(Get(element, "ControlType"));
                if (type == null)
                {
                    throw new InvalidDataException("Unknown control type " + Get(element, "ControlType"));
                }
                target = (XRControl)Activator.CreateInstance(type);
            }
            target.LoadLayout(element);
            return target;
        }

        public static void Set(XElement element, string name, string value)
        {
            if (value != null)
            {
                element.SetAttributeValue(name, value);
            }
        }

        public static string Get(XElement element, string name) => element.Attribute(name)?.Value;

        public static string Format(float value) => value.ToString("R", CultureInfo.InvariantCulture);

        public static PointF ParsePoint(string value)
        {
            var parts = ParseFloats(value);
            return new PointF(parts[0], parts[1]);
        }

        public static SizeF ParseSize(string value)
        {
            var parts = ParseFloats(value);
            return new SizeF(parts[0], parts[1]);
        }

        private static float[] ParseFloats(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new float[2];
            }
            return value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        public static void SaveItems<T>(XElement element, string name, IEnumerable<T> items, Action<T, XElement> save)
        {
            var list = new XElement(name);
            foreach (var item in items)
            {
                // Each collection entry is written as an element named Item, and Items reads back
                // only elements of that name; layouts saved by DevExpress number their entries
                // Item1, Item2 and so on, so the collections in such a layout are not read by this
                // stub.
                var itemElement = new XElement("Item");
                save(item, itemElement);
                list.Add(itemElement);
            }
            if (list.HasElements)
            {
                element.Add(list);
            }
        }

        public static IEnumerable<XElement> Items(XElement element, string name) =>
            element.Element(name)?.Elements("Item") ?? Enumerable.Empty<XElement>();

        public static void SaveControls<T>(XElement element, string name, IEnumerable<T> controls) where T : XRControl
        {
            SaveItems(element, name, controls, (c, e) =>
            {
                Set(e, "ControlType", TypeName(c.GetType()));
                c.SaveLayout(e);
            });
        }

        public static IEnumerable<XRControl> LoadControls(XElement element, string name) =>
            Items(element, name).Select(e => LoadControl(e)).ToList();

        public static void SaveParameters(XElement element, IEnumerable<ReportParameter> parameters)
        {
            SaveItems(element, "Parameters", parameters, (p, e) =>
            {
                Set(e, "Name", p.Name);
                Set(e, "Description", p.Description);
                Set(e, "Type", p.Type?.FullName);
                Set(e, "AllowNull", p.AllowNull.ToString());
                Set(e, "MultiValue", p.MultiValue.ToString());
                Set(e, "Visible", p.Visible.ToString());
                SaveValue(e, p.Value);
                switch (p.LookUpSettings)
                {
                    case StaticListLookUpSettings staticList:
                        var values = new XElement("StaticListLookUpSettings");
                        foreach (var lookUp in staticList.LookUpValues)
                        {
                            var item = new XElement("Item");
                            Set(item, "Description", lookUp.Description);
                            SaveValue(item, lookUp.Value);
                            values.Add(item);
                        }
                        e.Add(values);
                        break;
                    case DynamicListLookUpSettings dynamicList:
                        var settings = new XElement("DynamicListLookUpSettings");
                        Set(settings, "DataSource", (dynamicList.DataSource as ObjectDataSource)?.Name);
                        Set(settings, "DataMember", dynamicList.DataMember);
                        Set(settings, "DisplayMember", dynamicList.DisplayMember);
                        Set(settings, "ValueMember", dynamicList.ValueMember);
                        Set(settings, "SortMember", dynamicList.SortMember);
                        Set(settings, "SortOrder", dynamicList.SortOrder.ToString());
                        e.Add(settings);
                        break;
                }
            });
        }

        public static IEnumerable<ReportParameter> LoadParameters(XElement element)
        {
            foreach (var e in Items(element, "Parameters"))
            {
                var parameter = new ReportParameter
                {
                    Name = Get(e, "Name"),
                    Description = Get(e, "Description"),
                    Type = FindType(Get(e, "Type")) ?? typeof(string),
                    AllowNull = Get(e, "AllowNull") == bool.TrueString,
                    MultiValue = Get(e, "MultiValue") == bool.TrueString,
                    Visible = Get(e, "Visible") != bool.FalseString
                };
                parameter.Value = LoadValue(e);
                var staticList = e.Element("StaticListLookUpSettings");
                if (staticList != null)
                {
                    var settings = new StaticListLookUpSettings();
                    foreach (var item in staticList.Elements("Item"))
                    {
                        settings.LookUpValues.Add(new LookUpValue(LoadValue(item), Get(item, "Description")));
                    }
                    parameter.LookUpSettings = settings;
                }
                var dynamicList = e.Element("DynamicListLookUpSettings");
                if (dynamicList != null)
                {
                    parameter.LookUpSettings = new DynamicListLookUpSettings
                    {
                        DataMember = Get(dynamicList, "DataMember"),
                        DisplayMember = Get(dynamicList, "DisplayMember"),
                        ValueMember = Get(dynamicList, "ValueMember"),
                        SortMember = Get(dynamicList, "SortMember"),
                        SortOrder = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), Get(dynamicList, "SortOrder") ?? "None")
                    };
                }
                yield return parameter;
            }
        }

        public static void SaveComponents(XElement element, IEnumerable<object> components, object dataSource)
        {
            SaveItems(element, "ComponentStorage", components.OfType<ObjectDataSource>(), SaveObjectDataSource);
            if (dataSource is ObjectDataSource ods)
            {
                // The report's data source is recorded here by its Name, and LoadComponents
                // matches it against the loaded components by that name; DevExpress layouts link a
                // report to its components through Ref attributes and a #Ref- reference instead.
                Set(element, "DataSource", ods.Name ?? string.Empty);
                if (!components.Contains(ods))
                {
                    var inline = new XElement("DataSource");
                    SaveObjectDataSource(ods, inline);
                    element.Add(inline);
                }
            }
        }

        /// <summary>Fills the component storage and returns the report's data source.</summary>
        public static object LoadComponents(XElement element, IList<object> components)
        {
            foreach (var item in Items(element, "ComponentStorage"))
            {
                components.Add(LoadObjectDataSource(item));
            }

            var name = Get(element, "DataSource");
            if (name == null)
            {
                return null;
            }
            var inline = element.Element("DataSource");
            if (inline != null)
            {
                return LoadObjectDataSource(inline);
            }
            return components.OfType<ObjectDataSource>().FirstOrDefault(c => c.Name == name);
        }

        private static void SaveObjectDataSource(ObjectDataSource source, XElement e)
        {
            Set(e, "ControlType", TypeName(typeof(ObjectDataSource)));
            Set(e, "Name", source.Name);
            Set(e, "DataMember", source.DataMember);
            if (source.DataSource is Type type)
            {
                Set(e, "DataSourceType", TypeName(type));
            }
            if (source.Constructor != null)
            {
                var constructor = new XElement("Constructor");
                foreach (var parameter in source.Constructor.Parameters)
                {
                    var item = new XElement("Item");
                    Set(item, "Name", parameter.Name);
                    Set(item, "Type", parameter.Type == null ? null : TypeName(parameter.Type));
                    constructor.Add(item);
                }
                e.Add(constructor);
            }
        }

        private static ObjectDataSource LoadObjectDataSource(XElement e)
        {
            var source = new ObjectDataSource { Name = Get(e, "Name"), DataMember = Get(e, "DataMember") };
            var type = Get(e, "DataSourceType");
            if (type != null)
            {
                source.DataSource = FindType(type);
            }
            var constructor = e.Element("Constructor");
            if (constructor != null)
            {
                source.Constructor = new ObjectConstructorInfo(constructor.Elements("Item")
                    .Select(i => new ObjectBindingParameter(Get(i, "Name"), FindType(Get(i, "Type")), null)).ToArray());
            }
            return source;
        }

        private static void SaveValue(XElement element, object value)
        {
            if (value == null)
            {
                return;
            }
            if (value is IEnumerable items && !(value is string))
            {
                var list = new XElement("Values");
                foreach (var item in items)
                {
                    var itemElement = new XElement("Item");
                    SaveValue(itemElement, item);
                    list.Add(itemElement);
                }
                element.Add(list);
                return;
            }
            Set(element, "ValueType", value.GetType().FullName);
            Set(element, "Value", value is DateTime date ? date.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static object LoadValue(XElement element)
        {
            var list = element.Element("Values");
            if (list != null)
            {
                return list.Elements("Item").Select(LoadValue).ToArray();
            }
            var text = Get(element, "Value");
            if (text == null)
            {
                return null;
            }
            return ConvertValue(text, FindType(Get(element, "ValueType")) ?? typeof(string));
        }

        public static object ConvertValue(object value, Type type)
        {
            if (value == null || type == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(string)) return text;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static string TypeName(Type type) => type.FullName + ", " + type.Assembly.GetName().Name;

        public static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var type = Type.GetType(name, false);
            if (type != null)
            {
                return type;
            }
            var fullName = name.Split(',')[0].Trim();
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(fullName, false))
                .FirstOrDefault(t => t != null);
        }
    }
}
