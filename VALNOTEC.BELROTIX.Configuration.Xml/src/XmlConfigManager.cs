/*
 * Loads an XML file from a path at construction, then reads and writes named setting values
 * located by an XPath prefix. Edits stay in memory until Save writes the whole document back to
 * the same path.
 */
using System;
using System.IO;
using System.Xml;

namespace VALNOTEC.BELROTIX.Configuration.Xml
{
  public class XmlConfigManager
  {
    public XmlDocument XmlConfig { get; private set; }
    private string Path { get; set; }

    public XmlConfigManager(string path)
    {
      this.Path = path;
      this.LoadWebConfig();
    }

    private void LoadWebConfig()
    {
      this.XmlConfig = new XmlDocument();
      this.XmlConfig.Load(this.Path);
    }

    public string GetSetting(string xpath, string name)
    {
      return FindSettingNode(xpath, name).Value;
    }

    public void SetSetting(string xpath, string name, string value)
    {
      FindSettingNode(xpath, name).Value = value;
    }

    private XmlNode FindSettingNode(string xpath, string name)
    {
      // For xpath "/config" and name "Port", this selects "/config/setting[@name='Port']".
      XmlNodeList nodes = this.XmlConfig.SelectNodes(xpath + @"/setting[@name=" + XPathLiteral(name) + "]");

      if (nodes == null || nodes.Count == 0)
      {
        throw new ArgumentException("Setting '" + name + "' not found.");
      }

      // Only the first match is used, and its value is read from the grandchild node, e.g. the
      // text inside the setting's first child element.
      return nodes.Item(0).FirstChild.FirstChild;
    }

    private static string XPathLiteral(string value)
    {
      if (value == null)
      {
        return "''";
      }
      if (!value.Contains("'"))
      {
        return "'" + value + "'";
      }
      if (!value.Contains("\""))
      {
        return "\"" + value + "\"";
      }
      // Names containing both quote kinds are split at each single quote, which is re-emitted as a
      // double-quoted literal inside concat().
      return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

    public void Save()
    {
      this.XmlConfig.Save(this.Path);
    }
  }
}
