using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace com.ibm.team.process.ui.teamadvisor.data
{
    /// <summary>
    /// The kind of a team advisor notice, as its root element's "type" attribute names it.
    /// </summary>
    public enum AdviseType
    {
        UNKNOWN,
        ALERT,
        CCM_COMPLETE,
        DECLINE
    }

    /// <summary>
    /// Reads the data of team advisor notices: an XML document whose root element's "type"
    /// attribute tells the kind of notice, and whose elements hold its values by name.
    /// </summary>
    public static class RSFParser
    {
        private static readonly Regex UUID = new Regex("_[A-Za-z0-9_-]{22}");

        public static AdviseType GetAdviseType(String xmlData)
        {
            XmlDocument document = Load(xmlData);
            if (document == null || document.DocumentElement == null)
            {
                return AdviseType.UNKNOWN;
            }
            AdviseType type;
            return Enum.TryParse(document.DocumentElement.GetAttribute("type"), true, out type) ? type : AdviseType.UNKNOWN;
        }

        /// <summary>
        /// The text of the first element named tag; null when there is none.
        /// </summary>
        public static String GetValueByTag(String xmlData, String tag)
        {
            String value;
            GetValuesByTags(xmlData, new[] { tag }).TryGetValue(tag, out value);
            return value;
        }

        /// <summary>
        /// The text of the first element of each of the names that the data holds.
        /// </summary>
        public static IDictionary<String, String> GetValuesByTags(String xmlData, String[] tags)
        {
            IDictionary<String, String> values = new Dictionary<String, String>();
            XmlDocument document = Load(xmlData);
            if (document == null)
            {
                return values;
            }
            foreach (String tag in tags)
            {
                XmlNodeList nodes = document.GetElementsByTagName(tag);
                if (nodes.Count > 0)
                {
                    values[tag] = nodes[0].InnerText;
                }
            }
            return values;
        }

        /// <summary>
        /// The item id (UUID) in an item handle such as "com.ibm.team.scm.ChangeSet/_...";
        /// the handle itself when it holds none.
        /// </summary>
        public static String GetUUIDFromHandle(String handle)
        {
            if (String.IsNullOrEmpty(handle))
            {
                return handle;
            }
            Match match = UUID.Match(handle);
            return match.Success ? match.Value : handle;
        }

        private static XmlDocument Load(String xmlData)
        {
            if (String.IsNullOrEmpty(xmlData))
            {
                return null;
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            try
            {
                document.LoadXml(xmlData);
            }
            catch (XmlException)
            {
                return null;
            }
            return document;
        }
    }
}
