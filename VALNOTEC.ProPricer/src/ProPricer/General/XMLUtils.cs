/*
 * Extension methods that read typed values from XML attributes and write them back while keeping
 * the document sparse. Reads find the attribute either directly on a node or through a relative
 * XPath built as path/elementName/@attributeName, then parse it with the invariant culture. A
 * missing attribute yields the caller's default, while a present but empty attribute yields null.
 * Writes compare the value with a default: a different value is formatted and set, creating any
 * missing elements on the way through GetOrCreateElement and PathElements. An equal value removes
 * the attribute or, with dropElement, removes the element and any ancestors left empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace VALNOTEC.ProPricer.General
{
	public static class XMLUtils
	{
		/// <summary>
		/// Only the exact text produced by Format(true), "True", reads as true; "true", "1",
		/// "False" or any other non-empty text reads as false. An empty value gives null, and a
		/// missing attribute or element gives defaultValue.
		/// </summary>
		public static bool? ReadBoolAttribute(
				this XmlNode root,
				string path,
				string elementName,
				string attributeName,
				bool? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(root, path, elementName, attributeName);
			if (attribute != null)
			{
				return attribute.Value.Length > 0 ? Format(true) == attribute.Value : new bool?();
			}
			return defaultValue;
		}

		/// <summary>
		/// Same rules as the path overload, applied to an attribute of node itself; a null node
		/// gives defaultValue because FindAttribute returns null.
		/// </summary>
		public static bool? ReadBoolAttribute(
				this XmlNode node,
				string attributeName,
				bool? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(node, attributeName);
			if (attribute != null)
			{
				return attribute.Value.Length > 0 ? Format(true) == attribute.Value : new bool?();
			}
			return defaultValue;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out bool? value,
				string path,
				string elementName,
				string attributeName,
				bool? defaultValue = null)
		{
			// The out overloads only forward to the typed reader, so missing, empty and malformed
			// values behave exactly as they do there.
			value = root.ReadBoolAttribute(path, elementName, attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out bool value,
				string path,
				string elementName,
				string attributeName,
				bool defaultValue = false)
		{
			// The default is wrapped so that a missing attribute returns it. An empty attribute
			// makes the reader return null, and .Value on that null throws
			// InvalidOperationException; the other non-nullable out overloads below behave the
			// same way.
			value = root.ReadBoolAttribute(path, elementName, attributeName, new bool?(defaultValue)).Value;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out bool? value,
				string attributeName,
				bool? defaultValue = null)
		{
			value = root.ReadBoolAttribute(attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out bool value,
				string attributeName,
				bool defaultValue = false)
		{
			value = root.ReadBoolAttribute(attributeName, new bool?(defaultValue)).Value;
		}

		public static double? ReadDoubleAttribute(
				this XmlNode root,
				string path,
				string elementName,
				string attributeName,
				double? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(root, path, elementName, attributeName);
			if (attribute != null)
			{
				// Parsing uses the invariant culture, so the decimal separator is '.' whatever the
				// current culture is. Text that is not a number throws FormatException rather than
				// falling back to the default.
				return attribute.Value.Length > 0 ? new double?(double.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new double?();
			}
			return defaultValue;
		}

		public static double? ReadDoubleAttribute(
				this XmlNode node,
				string attributeName,
				double? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(node, attributeName);
			if (attribute != null)
			{
				return attribute.Value.Length > 0 ? new double?(double.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new double?();
			}
			return defaultValue;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out double? value,
				string path,
				string elementName,
				string attributeName,
				double? defaultValue = null)
		{
			value = root.ReadDoubleAttribute(path, elementName, attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out double value,
				string path,
				string elementName,
				string attributeName,
				double defaultValue = 0.0)
		{
			value = root.ReadDoubleAttribute(path, elementName, attributeName, new double?(defaultValue)).Value;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out double? value,
				string attributeName,
				double? defaultValue = null)
		{
			value = root.ReadDoubleAttribute(attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out double value,
				string attributeName,
				double defaultValue = 0.0)
		{
			value = root.ReadDoubleAttribute(attributeName, new double?(defaultValue)).Value;
		}

		public static decimal? ReadDecimalAttribute(
				this XmlNode root,
				string path,
				string elementName,
				string attributeName,
				decimal? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(root, path, elementName, attributeName);
			if (attribute != null)
			{
				// decimal keeps the written digits exactly, for example "0.10" parses to 0.10m
				// with its scale preserved, unlike the double readers.
				return attribute.Value.Length > 0 ? new decimal?(decimal.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new decimal?();
			}
			return defaultValue;
		}

		public static decimal? ReadDecimalAttribute(
				this XmlNode node,
				string attributeName,
				decimal? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(node, attributeName);
			if (attribute != null)
			{
				return attribute.Value.Length > 0 ? new decimal?(decimal.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new decimal?();
			}
			return defaultValue;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out decimal? value,
				string path,
				string elementName,
				string attributeName,
				decimal? defaultValue = null)
		{
			value = root.ReadDecimalAttribute(path, elementName, attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out decimal value,
				string path,
				string elementName,
				string attributeName,
				decimal defaultValue = 0.0m)
		{
			value = root.ReadDecimalAttribute(path, elementName, attributeName, new decimal?(defaultValue)).Value;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out decimal? value,
				string attributeName,
				decimal? defaultValue = null)
		{
			value = root.ReadDecimalAttribute(attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out decimal value,
				string attributeName,
				decimal defaultValue = 0.0m)
		{
			value = root.ReadDecimalAttribute(attributeName, new decimal?(defaultValue)).Value;
		}

		public static byte? ReadByteAttribute(
				this XmlNode root,
				string path,
				string elementName,
				string attributeName,
				byte? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(root, path, elementName, attributeName);
			if (attribute != null)
			{
				// Values outside 0..255, such as "300", throw OverflowException, and "-1" is
				// rejected the same way.
				return attribute.Value.Length > 0 ? new byte?(byte.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new byte?();
			}
			return defaultValue;
		}

		public static byte? ReadByteAttribute(
				this XmlNode node,
				string attributeName,
				byte? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(node, attributeName);
			if (attribute != null)
			{
				return attribute.Value.Length > 0 ? new byte?(byte.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new byte?();
			}
			return defaultValue;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out byte? value,
				string path,
				string elementName,
				string attributeName,
				byte? defaultValue = null)
		{
			value = root.ReadByteAttribute(path, elementName, attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out byte value,
				string path,
				string elementName,
				string attributeName,
				byte defaultValue = 0)
		{
			value = root.ReadByteAttribute(path, elementName, attributeName, new byte?(defaultValue)).Value;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out byte? value,
				string attributeName,
				byte? defaultValue = null)
		{
			value = root.ReadByteAttribute(attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out byte value,
				string attributeName,
				byte defaultValue = 0)
		{
			value = root.ReadByteAttribute(attributeName, new byte?(defaultValue)).Value;
		}

		public static short? ReadShortAttribute(
				this XmlNode root,
				string path,
				string elementName,
				string attributeName,
				short? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(root, path, elementName, attributeName);
			if (attribute != null)
			{
				// The accepted range is -32768..32767; anything beyond it throws
				// OverflowException.
				return attribute.Value.Length > 0 ? new short?(short.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new short?();
			}
			return defaultValue;
		}

		public static short? ReadShortAttribute(
				this XmlNode node,
				string attributeName,
				short? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(node, attributeName);
			if (attribute != null)
			{
				return attribute.Value.Length > 0 ? new short?(short.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new short?();
			}
			return defaultValue;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out short? value,
				string path,
				string elementName,
				string attributeName,
				short? defaultValue = null)
		{
			value = root.ReadShortAttribute(path, elementName, attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out short value,
				string path,
				string elementName,
				string attributeName,
				short defaultValue = 0)
		{
			value = root.ReadShortAttribute(path, elementName, attributeName, new short?(defaultValue)).Value;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out short? value,
				string attributeName,
				short? defaultValue = null)
		{
			value = root.ReadShortAttribute(attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out short value,
				string attributeName,
				short defaultValue = 0)
		{
			value = root.ReadShortAttribute(attributeName, new short?(defaultValue)).Value;
		}

		public static int? ReadIntAttribute(
				this XmlNode root,
				string path,
				string elementName,
				string attributeName,
				int? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(root, path, elementName, attributeName);
			if (attribute != null)
			{
				// Same parse rules as the other numeric readers, over the int range; "12.0" throws
				// FormatException because int.Parse allows no decimal point.
				return attribute.Value.Length > 0 ? new int?(int.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new int?();
			}
			return defaultValue;
		}

		public static int? ReadIntAttribute(
				this XmlNode node,
				string attributeName,
				int? defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(node, attributeName);
			if (attribute != null)
			{
				return attribute.Value.Length > 0 ? new int?(int.Parse(attribute.Value, NumberFormatInfo.InvariantInfo)) : new int?();
			}
			return defaultValue;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out int? value,
				string path,
				string elementName,
				string attributeName,
				int? defaultValue = null)
		{
			value = root.ReadIntAttribute(path, elementName, attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out int value,
				string path,
				string elementName,
				string attributeName,
				int defaultValue = 0)
		{
			value = root.ReadIntAttribute(path, elementName, attributeName, new int?(defaultValue)).Value;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out int? value,
				string attributeName,
				int? defaultValue = null)
		{
			value = root.ReadIntAttribute(attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out int value,
				string attributeName,
				int defaultValue = 0)
		{
			value = root.ReadIntAttribute(attributeName, new int?(defaultValue)).Value;
		}

		public static string ReadStringAttribute(
				this XmlNode root,
				string path,
				string elementName,
				string attributeName,
				string defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(root, path, elementName, attributeName);
			// Unlike the numeric readers, an empty attribute returns "" here, not null; only a
			// missing attribute falls back to defaultValue.
			return attribute != null ? attribute.Value : defaultValue;
		}

		public static string ReadStringAttribute(
				this XmlNode node,
				string attributeName,
				string defaultValue = null)
		{
			XmlAttribute attribute = FindAttribute(node, attributeName);
			return attribute != null ? attribute.Value : defaultValue;
		}

		public static void ReadAttribute(
				this XmlNode root,
				out string value,
				string path,
				string elementName,
				string attributeName,
				string defaultValue = null)
		{
			value = root.ReadStringAttribute(path, elementName, attributeName, defaultValue);
		}

		public static void ReadAttribute(
				this XmlNode root,
				out string value,
				string attributeName,
				string defaultValue = null)
		{
			value = root.ReadStringAttribute(attributeName, defaultValue);
		}

		public static XmlAttribute FindAttribute(
				this XmlNode data,
				string attributeName)
		{
			// The Attributes indexer returns null when no attribute has that name, so the callers'
			// null checks cover both a null node and a missing attribute.
			return data == null ? null : data.Attributes[attributeName];
		}

		public static XmlAttribute FindAttribute(
				this XmlNode data,
				string path,
				string elementName,
				string attributeName)
		{
			// Example: path "Settings", elementName "Rate", attributeName "value" gives
			// "Settings/Rate/@value", evaluated relative to data. The first match wins if several
			// elements share the path, and a null data gives null.
			return (XmlAttribute)(data?.SelectSingleNode(path + "/" + elementName + "/@" + attributeName));
		}

		public static string GetValueOrNull(this XmlAttribute attr)
		{
			return attr != null ? attr.Value : null;
		}

		public static XmlElement GetElement(this XmlElement root, string path, string elementName)
		{
			// There is no null guard on root. The result is null when no element matches, and
			// SetDefault depends on the drop helpers accepting that null.
			return (XmlElement)root.SelectSingleNode(path + "/" + elementName);
		}

		public static XmlElement FindElement(this XmlElement parent, string name)
		{
			// The "as" cast turns a match that is not an element into null, just as a null parent
			// or no match does.
			return parent?.SelectSingleNode(name) as XmlElement;
		}

		public static bool HasContent(this XmlElement target)
		{
			// Text-only elements count as having content because their text is a child node.
			return target != null && (target.HasAttributes || target.HasChildNodes);
		}

		public static void WriteAttribute(
				this XmlElement root,
				bool? value,
				string path,
				string elementName,
				string attributeName,
				bool? defaultValue = null,
				bool dropElement = true)
		{
			// The lifted != treats null and null as equal. When value is null and defaultValue is
			// not, they differ, so Format(null) writes "", which ReadBoolAttribute reads back as
			// null rather than the default.
			if (value != defaultValue)
			{
				root.SetElementAttribute(path, elementName, attributeName, Format(value));
			}
			else
			{
				// dropElement defaults to true for the bool, byte and double writers, so writing
				// the default removes the whole element, not just this attribute.
				root.SetDefault(path, elementName, attributeName, dropElement);
			}
		}

		public static void WriteAttribute(
				this XmlElement element,
				bool? value,
				string attributeName,
				bool? defaultValue = null)
		{
			if (value != defaultValue)
			{
				element.SetAttribute(attributeName, Format(value));
			}
			else
			{
				element.DropAttribute(attributeName);
			}
		}

		public static void WriteAttribute(
				this XmlElement root,
				byte? value,
				string path,
				string elementName,
				string attributeName,
				byte? defaultValue = null,
				bool dropElement = true)
		{
			if (value != defaultValue)
			{
				root.SetElementAttribute(path, elementName, attributeName, Format(value));
			}
			else
			{
				root.SetDefault(path, elementName, attributeName, dropElement);
			}
		}

		public static void WriteAttribute(
				this XmlElement element,
				byte? value,
				string attributeName,
				byte? defaultValue = null)
		{
			if (value != defaultValue)
			{
				element.SetAttribute(attributeName, Format(value));
			}
			else
			{
				element.DropAttribute(attributeName);
			}
		}

		public static void WriteAttribute(
				this XmlElement root,
				double? value,
				string path,
				string elementName,
				string attributeName,
				double? defaultValue = null,
				bool dropElement = true)
		{
			if (value != defaultValue)
			{
				root.SetElementAttribute(path, elementName, attributeName, Format(value));
			}
			else
			{
				root.SetDefault(path, elementName, attributeName, dropElement);
			}
		}

		public static void WriteAttribute(
				this XmlElement element,
				double? value,
				string attributeName,
				double? defaultValue = null)
		{
			if (value != defaultValue)
			{
				element.SetAttribute(attributeName, Format(value));
			}
			else
			{
				element.DropAttribute(attributeName);
			}
		}

		/// <summary>
		/// String comparison is ordinal and case-sensitive. dropElement defaults to false here, so
		/// an equal value only removes the attribute and leaves the element in place.
		/// </summary>
		public static void WriteAttribute(
				this XmlElement root,
				string value,
				string path,
				string elementName,
				string attributeName,
				string defaultValue = null,
				bool dropElement = false)
		{
			if (value != defaultValue)
			{
				root.SetElementAttribute(path, elementName, attributeName, value);
			}
			else
			{
				root.SetDefault(path, elementName, attributeName, dropElement);
			}
		}

		public static void WriteAttribute(
				this XmlElement element,
				string value,
				string attributeName,
				string defaultValue = null)
		{
			if (value != defaultValue)
			{
				element.SetAttribute(attributeName, value);
			}
			else
			{
				element.DropAttribute(attributeName);
			}
		}

		/// <summary>
		/// The element may be missing. Both DropEmptyPath and DropAttribute return at once on null,
		/// so writing a default where nothing was ever written changes nothing. With dropElement
		/// the element is removed even if it still holds other attributes or children.
		/// </summary>
		public static void SetDefault(
				this XmlElement root,
				string path,
				string elementName,
				string attributeName,
				bool dropElement = false)
		{
			XmlElement element = root.GetElement(path, elementName);
			if (dropElement)
			{
				element.DropEmptyPath();
			}
			else
			{
				element.DropAttribute(attributeName);
			}
		}

		public static void DropAttribute(this XmlNode element, string attributeName)
		{
			if (element == null)
			{
				return;
			}

			// Only the attribute with that name is removed; the element stays, even if it is left
			// with no attributes.
			element.Attributes.Remove(element.Attributes[attributeName]);
		}

		/// <summary>
		/// Removes node and then climbs while each parent has been left with no child nodes.
		/// Example: for root/A/B where B is A's only child, removing B empties A, so A is removed
		/// next; if root still has other children the walk stops there. Attributes do not keep a
		/// parent alive, because only HasChildNodes is checked. The walk also stops at a node with
		/// no parent, such as a document or a detached element.
		/// </summary>
		public static void DropEmptyPath(this XmlNode node)
		{
			while (node != null)
			{
				XmlNode parentNode = node.ParentNode;
				if (parentNode == null)
				{
					return;
				}

				parentNode.RemoveChild(node);
				if (parentNode.HasChildNodes)
				{
					return;
				}

				node = parentNode;
			}
		}

		public static void SetElementAttribute(
				this XmlElement data,
				string path,
				string elementName,
				string attributeName,
				string value)
		{
			// An empty path gives "/elementName". PathElements strips the leading slash, so the
			// element is created directly under data rather than at the document root.
			GetOrCreateElement(data, path + "/" + elementName).SetAttribute(attributeName, value);
		}

		/// <summary>
		/// Walks the path one segment at a time and reuses the first child that each segment
		/// selects. Example: for "A/B" with A present and B absent, A is reused and a new B is
		/// appended to it. Each segment is evaluated as an XPath expression, and a segment that
		/// matches a node that is not an element makes the cast throw InvalidCastException.
		/// </summary>
		public static XmlElement GetOrCreateElement(this XmlElement root, string path)
		{
			XmlElement element = root;
			foreach (string name in PathElements(path))
			{
				XmlElement child = (XmlElement)element.SelectSingleNode(name);
				if (child == null)
				{
					// New elements come from root's owner document, the document that the chain
					// being extended belongs to, so AppendChild accepts them.
					element.AppendChild(child = root.CreateElement(name));
				}

				element = child;
			}
			return element;
		}

		public static XmlElement CreateElement(this XmlElement parent, string name)
		{
			// The element is created unattached, and the caller must append it. Because it is
			// created through the owner document, it cannot be used on an element with no owner
			// document.
			return parent.OwnerDocument.CreateElement(name);
		}

		public static void AppendChildIfNotEmpty(this XmlElement parent, XmlElement element)
		{
			// Skips elements that have neither attributes nor child nodes, so empty containers are
			// not written out.
			if (element.HasContent())
			{
				parent.AppendChild(element);
			}
		}

		public static string Format(bool? value)
		{
			// "True" and "False" match what bool.ToString produces and the exact text that
			// ReadBoolAttribute compares against; null becomes "", which reads back as null.
			return !value.HasValue ? string.Empty : !value.Value ? "False" : "True";
		}

		public static string Format(byte? value)
		{
			return value.HasValue ? value.Value.ToString(NumberFormatInfo.InvariantInfo) : string.Empty;
		}

		public static string Format(int? value)
		{
			return value.HasValue ? value.Value.ToString(NumberFormatInfo.InvariantInfo) : string.Empty;
		}

		public static string Format(double? value)
		{
			// The invariant culture writes '.' as the decimal separator, which the
			// invariant-culture readers expect.
			return value.HasValue ? value.Value.ToString(NumberFormatInfo.InvariantInfo) : string.Empty;
		}

		public static string Format(DateTime? value)
		{
			// Only the date part is written, for example 2 March in any year becomes "yyyy-03-02"
			// in that four-digit year; the time of day is dropped.
			return value.HasValue ? XmlConvert.ToString(value.Value, "yyyy-MM-dd") : string.Empty;
		}

		/// <summary>
		/// Splits a path on '/' and skips one leading slash. Example: "/A/B" yields "A" and "B". A
		/// trailing slash, as in "A/", also yields a final "" segment, and an empty path yields a
		/// single "".
		/// </summary>
		public static IEnumerable<string> PathElements(string path)
		{
			int startPos = 0;
			if (path.Length > 0 && path[0] == '/')
			{
				startPos = 1;
			}

			int endPos;
			// IndexOf cannot return 0 here, because a leading slash has already moved startPos to
			// 1, so the > 0 test only ends the loop when no slash is left.
			while ((endPos = path.IndexOf('/', startPos)) > 0)
			{
				yield return path.Substring(startPos, endPos - startPos);
				startPos = endPos + 1;
			}

			// The text after the last slash is always yielded, even when it is empty.
			yield return path.Substring(startPos);
		}
	}
}
