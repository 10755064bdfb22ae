using System.Globalization;
using System.Xml;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data
{
	/// <summary>
	/// Reads and writes the values of a settings document. A value is the attribute name of the
	/// element at path. A missing attribute reads as the default and an empty one as null; a value
	/// equal to its default is not stored, and an element left empty is dropped with its empty
	/// parents.
	/// </summary>
	internal static class XMLData
	{
		public static XmlElement FromXml(string xml)
		{
			var document = new XmlDocument();
			document.LoadXml(xml);
			return document.DocumentElement;
		}

		public static string ToXml(XmlNode node)
		{
			return node.OuterXml;
		}

		public static string ReadStringValue(XmlElement root, string path, string name, string defaultValue = null)
		{
			return root.SelectSingleNode(path).ReadStringAttribute(name, defaultValue);
		}

		public static bool? ReadBoolValue(XmlElement root, string path, string name, bool? defaultValue = null)
		{
			return root.SelectSingleNode(path).ReadBoolAttribute(name, defaultValue);
		}

		public static byte? ReadByteValue(XmlElement root, string path, string name, byte? defaultValue = null)
		{
			return root.SelectSingleNode(path).ReadByteAttribute(name, defaultValue);
		}

		public static short? ReadShortValue(XmlElement root, string path, string name, short? defaultValue = null)
		{
			return root.SelectSingleNode(path).ReadShortAttribute(name, defaultValue);
		}

		public static int? ReadIntValue(XmlElement root, string path, string name, int? defaultValue = null)
		{
			return root.SelectSingleNode(path).ReadIntAttribute(name, defaultValue);
		}

		public static double? ReadDoubleValue(XmlElement root, string path, string name, double? defaultValue = null)
		{
			return root.SelectSingleNode(path).ReadDoubleAttribute(name, defaultValue);
		}

		public static void WriteValue(XmlElement root, string path, string name, string value, string defaultValue = null)
		{
			WriteText(root, path, name, value, value == defaultValue);
		}

		public static void WriteValue(XmlElement root, string path, string name, bool? value, bool? defaultValue = null)
		{
			WriteText(root, path, name, XMLUtils.Format(value), value == defaultValue);
		}

		public static void WriteValue(XmlElement root, string path, string name, byte? value, byte? defaultValue = null)
		{
			WriteText(root, path, name, XMLUtils.Format(value), value == defaultValue);
		}

		public static void WriteValue(XmlElement root, string path, string name, short? value, short? defaultValue = null)
		{
			WriteText(root, path, name, value.HasValue ? value.Value.ToString(NumberFormatInfo.InvariantInfo) : string.Empty, value == defaultValue);
		}

		public static void WriteValue(XmlElement root, string path, string name, int? value, int? defaultValue = null)
		{
			WriteText(root, path, name, XMLUtils.Format(value), value == defaultValue);
		}

		public static void WriteValue(XmlElement root, string path, string name, double? value, double? defaultValue = null)
		{
			WriteText(root, path, name, XMLUtils.Format(value), value == defaultValue);
		}

		private static void WriteText(XmlElement root, string path, string name, string text, bool isDefault)
		{
			if (!isDefault)
			{
				root.GetOrCreateElement(path).SetAttribute(name, text ?? string.Empty);
				return;
			}

			var element = root.SelectSingleNode(path);
			element.DropAttribute(name);
			if (element != null && !element.HasChildNodes && element.Attributes.Count == 0)
				element.DropEmptyPath();
		}
	}
}
