/*
 * Keeps preferences in memory as name-to-value strings, and writes them to or reads them back from
 * an XML file with one Item element for each pair.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZalleDor
{
    /// <summary>
    /// Name and value pairs kept in a small XML file: &lt;Preferences&gt;&lt;Item Name=".."&gt;value&lt;/Item&gt;…
    /// </summary>
    public class UserPreferencesGeneric
    {
        private readonly Dictionary<string, string> preferences = new Dictionary<string, string>();

        public void UpdateUserPreferences(string name, string value)
        {
            // Setting a name again replaces its value, so each name is held once.
            preferences[name] = value;
        }

        public string GetUserPerferences(string name, string defaultValue)
        {
            string value;
            return preferences.TryGetValue(name, out value) ? value : defaultValue;
        }

        public void SaveSettingsFile(string path)
        {
            XElement root = new XElement("Preferences");
            foreach (KeyValuePair<string, string> pair in preferences)
                root.Add(new XElement("Item", new XAttribute("Name", pair.Key), pair.Value));
            root.Save(path);
        }

        public void LoadSettingsFile(string path)
        {
            // Loading adds to or overwrites the pairs already held, and names that are not in the
            // file keep their current values.
            foreach (XElement item in XElement.Load(path).Elements("Item"))
                preferences[(string)item.Attribute("Name")] = item.Value;
        }
    }
}
