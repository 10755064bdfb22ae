/*
 * Reads a JSON file once when constructed, then reads, replaces or deletes values found by a
 * JSONPath prefix plus a name. Edits stay in the in-memory tree until Save writes the whole tree
 * back to the same path.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace VALNOTEC.BELROTIX.Configuration.Json
{
    public class JsonConfigManager
    {
        private JObject JsonConfig { get; set; }
        private string Path { get; set; }

        public JsonConfigManager(string path)
        {
            Path = path;
            LoadAppSettings();
        }

        private void LoadAppSettings()
        {
            JsonConfig = JObject.Parse(File.ReadAllText(Path));
        }

        public string GetSetting(string jpath, string name)
        {
            return FindSettingNode(jpath, name).ToString();
        }

        public void SetSetting(string jpath, string name, string value)
        {
            FindSettingNode(jpath, name).Replace(value);
        }

        public void SetSetting(string jpath, string name, int value)
        {
            FindSettingNode(jpath, name).Replace(value);
        }

        public void SetSettings(string jpath, string name, string[] values)
        {
            // The string array becomes a JSON array token in the value's place.
            FindSettingNode(jpath, name).Replace(JToken.FromObject(values));
        }

        private JToken FindSettingNode(string jpath, string name)
        {
            // The two parts are joined as they are, so jpath must end in a separator, e.g.
            // "$.Logging." plus "Level" gives "$.Logging.Level".
            var token = JsonConfig.SelectToken(jpath + name);
            if (token == null)
            {
                throw new ArgumentException($"Setting '{name}' not found.");
            }
            return token;
        }

        public void DeleteSetting(string jpath, string name)
        {
            // For a property value the parent is its JProperty, so the key is removed along with
            // its value.
            FindSettingNode(jpath, name).Parent.Remove();
        }

        public void Save()
        {
            File.WriteAllText(Path, JsonConfig.ToString());
        }
    }
}
