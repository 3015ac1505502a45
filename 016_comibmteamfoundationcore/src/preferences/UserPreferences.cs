using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using com.ibm.team.foundation.core.client;

namespace com.ibm.team.foundation.core.preferences
{
    /// <summary>
    /// One entry of a preferences file: a type, an id, string values by key, and child entries.
    /// </summary>
    public class UserPreference
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly List<string> keys = new List<string>();
        private readonly List<UserPreference> children = new List<UserPreference>();

        public UserPreference(String type) : this(type, null) { }

        public UserPreference(String type, String id)
        {
            Type = type;
            Id = id;
        }

        public String Type { get; private set; }

        public String Id { get; private set; }

        /// <summary>
        /// The value stored under the key, or null.
        /// </summary>
        public String Get(String key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Stores the value under the key, replacing an earlier one.
        /// </summary>
        public void Put(String key, String value)
        {
            if (!values.ContainsKey(key))
            {
                keys.Add(key);
            }
            values[key] = value;
        }

        public void Remove(String key)
        {
            if (values.Remove(key))
            {
                keys.Remove(key);
            }
        }

        /// <summary>
        /// Removes every value and child entry.
        /// </summary>
        public void Clear()
        {
            values.Clear();
            keys.Clear();
            children.Clear();
        }

        public void AddChildPreference(UserPreference child)
        {
            children.Add(child);
        }

        public UserPreference[] GetAllChildPreferencesOfType(String type)
        {
            return children.FindAll(c => c.Type == type).ToArray();
        }

        internal void WriteTo(XmlWriter writer)
        {
            writer.WriteStartElement("preference");
            writer.WriteAttributeString("type", Type);
            if (Id != null)
            {
                writer.WriteAttributeString("id", Id);
            }
            foreach (string key in keys)
            {
                writer.WriteStartElement("entry");
                writer.WriteAttributeString("key", key);
                if (values[key] != null)
                {
                    writer.WriteAttributeString("value", values[key]);
                }
                writer.WriteEndElement();
            }
            foreach (UserPreference child in children)
            {
                child.WriteTo(writer);
            }
            writer.WriteEndElement();
        }

        internal static UserPreference ReadFrom(XmlElement element)
        {
            UserPreference pref = new UserPreference(element.GetAttribute("type"),
                element.HasAttribute("id") ? element.GetAttribute("id") : null);
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                {
                    continue;
                }
                if (child.Name == "entry")
                {
                    pref.Put(child.GetAttribute("key"), child.HasAttribute("value") ? child.GetAttribute("value") : null);
                }
                else if (child.Name == "preference")
                {
                    pref.AddChildPreference(ReadFrom(child));
                }
            }
            return pref;
        }
    }

    /// <summary>
    /// The entries of one preferences file in the client's application data folder. Changes stay
    /// in memory until <see cref="Save"/>.
    /// </summary>
    public class UserPreferences
    {
        private static readonly Dictionary<string, UserPreferences> current = new Dictionary<string, UserPreferences>();

        private readonly string filePath;
        private readonly List<UserPreference> preferences = new List<UserPreference>();

        private UserPreferences(string filePath)
        {
            this.filePath = filePath;
            if (File.Exists(filePath))
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(filePath);
                foreach (XmlNode node in document.DocumentElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element != null && element.Name == "preference")
                    {
                        preferences.Add(UserPreference.ReadFrom(element));
                    }
                }
            }
        }

        private static string GetFilePath(string fileName)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                EnvironmentUtil.GetRelativeApplicationDirectory().Replace('\\', Path.DirectorySeparatorChar));
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// The preferences of the file, read from disk the first time and then kept.
        /// </summary>
        public static UserPreferences GetCurrentPreferences(String fileName)
        {
            string path = GetFilePath(fileName);
            lock (current)
            {
                UserPreferences prefs;
                if (!current.TryGetValue(path, out prefs))
                {
                    prefs = new UserPreferences(path);
                    current[path] = prefs;
                }
                return prefs;
            }
        }

        /// <summary>
        /// Reads the file from disk again; the copy read becomes the current one.
        /// </summary>
        public static UserPreferences ReloadCurrentPreferences(String fileName)
        {
            string path = GetFilePath(fileName);
            lock (current)
            {
                UserPreferences prefs = new UserPreferences(path);
                current[path] = prefs;
                return prefs;
            }
        }

        /// <summary>
        /// The entry of the given type, with the key set to the default value when it has none.
        /// An entry that is missing is added to the preferences.
        /// </summary>
        public static UserPreference GetPreference(UserPreferences prefs, String type, String key, String defaultValue)
        {
            UserPreference pref = GetOrAdd(prefs, type);
            if (pref.Get(key) == null)
            {
                pref.Put(key, defaultValue);
            }
            return pref;
        }

        /// <summary>
        /// Sets the key of the entry of the given type and saves the file.
        /// </summary>
        public static void SetPreference(UserPreferences prefs, String type, String key, String value)
        {
            UserPreference pref = GetOrAdd(prefs, type);
            pref.Put(key, value);
            prefs.UpdatePreference(pref);
            prefs.Save();
        }

        private static UserPreference GetOrAdd(UserPreferences prefs, String type)
        {
            UserPreference[] existing = prefs.GetPreferences(type);
            if (existing.Length > 0)
            {
                return existing[0];
            }
            UserPreference pref = new UserPreference(type, type);
            prefs.AddPreference(pref);
            return pref;
        }

        /// <summary>
        /// Every entry of the type, in the order they were added.
        /// </summary>
        public UserPreference[] GetPreferences(String type)
        {
            lock (preferences)
            {
                return preferences.FindAll(p => p.Type == type).ToArray();
            }
        }

        /// <summary>
        /// The entry of the type with the id, or null.
        /// </summary>
        public UserPreference GetPreferences(String type, String id)
        {
            lock (preferences)
            {
                return preferences.Find(p => p.Type == type && p.Id == id);
            }
        }

        public void AddPreference(UserPreference preference)
        {
            lock (preferences)
            {
                preferences.Add(preference);
            }
        }

        /// <summary>
        /// Puts the entry in place of the one with the same type and id, or adds it.
        /// </summary>
        public void UpdatePreference(UserPreference preference)
        {
            lock (preferences)
            {
                int index = preferences.FindIndex(p => p.Type == preference.Type && p.Id == preference.Id);
                if (index >= 0)
                {
                    preferences[index] = preference;
                }
                else
                {
                    preferences.Add(preference);
                }
            }
        }

        public void RemovePreference(UserPreference preference)
        {
            lock (preferences)
            {
                preferences.Remove(preference);
            }
        }

        public void RemovePreference(String type, String id)
        {
            lock (preferences)
            {
                preferences.RemoveAll(p => p.Type == type && p.Id == id);
            }
        }

        /// <summary>
        /// Empties the entries in memory; the file keeps them until the next save.
        /// </summary>
        public void ClearPreferences()
        {
            lock (preferences)
            {
                preferences.Clear();
            }
        }

        /// <summary>
        /// Empties the entries and deletes the file.
        /// </summary>
        public void DeletePreferences()
        {
            ClearPreferences();
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Writes the entries to the file.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
            lock (preferences)
            {
                using (XmlWriter writer = XmlWriter.Create(filePath, settings))
                {
                    writer.WriteStartElement("preferences");
                    foreach (UserPreference preference in preferences)
                    {
                        preference.WriteTo(writer);
                    }
                    writer.WriteEndElement();
                }
            }
        }
    }
}
