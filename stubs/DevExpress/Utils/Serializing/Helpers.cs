// Stands in for DevExpress.Utils.Serializing.Helpers (DevExpress.Data): the layout property collection of a report
// control and the helpers that take it from one control and put it on another (used to copy controls and bands).
using System.Xml.Linq;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;

namespace DevExpress.Utils.Serializing.Helpers
{
    public interface IXtraPropertyCollection
    {
        XElement Element { get; }
    }

    public class XtraPropertyCollection : IXtraPropertyCollection
    {
        public XtraPropertyCollection(XElement element)
        {
            Element = element;
        }

        public XElement Element { get; }
    }

    public class SerializeHelper
    {
        public IXtraPropertyCollection SerializeObject(object source, OptionsLayoutBase options)
        {
            return new XtraPropertyCollection(LayoutXml.SaveControl((XRControl)source));
        }
    }

    public class DeserializeHelper
    {
        public void DeserializeObject(object target, IXtraPropertyCollection properties, OptionsLayoutBase options)
        {
            LayoutXml.LoadControl(properties.Element, (XRControl)target);
        }
    }
}
