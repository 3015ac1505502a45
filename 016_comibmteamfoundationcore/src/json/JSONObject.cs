using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.ibm.team.foundation.json
{
    /// <summary>
    /// A JSON object read from text: its members by name, in the order read. A member's value is
    /// a JSONObject, a JSONArray, a string, a long or double, a bool, or null.
    /// </summary>
    public class JSONObject
    {
        private readonly Dictionary<string, object> members = new Dictionary<string, object>();
        private readonly List<string> keys = new List<string>();

        public ICollection Keys
        {
            get { return keys; }
        }

        public int Count
        {
            get { return keys.Count; }
        }

        /// <summary>
        /// The object as JSON text.
        /// </summary>
        public override string ToString()
        {
            return ToToken(this).ToString(Formatting.None);
        }

        /// <summary>
        /// The object as JSON text, indented on several lines when asked.
        /// </summary>
        public string ToString(bool indent)
        {
            return ToToken(this).ToString(indent ? Formatting.Indented : Formatting.None);
        }

        private static JToken ToToken(object value)
        {
            JSONObject obj = value as JSONObject;
            if (obj != null)
            {
                JObject json = new JObject();
                foreach (string key in obj.keys)
                {
                    json[key] = ToToken(obj.members[key]);
                }
                return json;
            }
            JSONArray array = value as JSONArray;
            if (array != null)
            {
                JArray json = new JArray();
                foreach (object item in array)
                {
                    json.Add(ToToken(item));
                }
                return json;
            }
            return new JValue(value);
        }

        public bool Contains(string key)
        {
            return members.ContainsKey(key);
        }

        /// <summary>
        /// The member's value, or null when there is none.
        /// </summary>
        public object Get(string key)
        {
            object value;
            return members.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// The member's value (null when there is none); setting it is Put.
        /// </summary>
        public object this[string key]
        {
            get { return Get(key); }
            set { Put(key, value); }
        }

        public void Put(string key, object value)
        {
            if (!members.ContainsKey(key))
            {
                keys.Add(key);
            }
            members[key] = value;
        }

        /// <summary>
        /// Reads one JSON value of any kind; the text must be valid JSON.
        /// </summary>
        public static object ParseAny(TextReader reader)
        {
            using (JsonTextReader json = new JsonTextReader(reader) { DateParseHandling = DateParseHandling.None })
            {
                return Convert(JToken.ReadFrom(json));
            }
        }

        public static object Parse(TextReader reader)
        {
            return ParseAny(reader);
        }

        private static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        obj.Put(property.Name, Convert(property.Value));
                    }
                    return obj;
                case JTokenType.Array:
                    JSONArray array = new JSONArray();
                    foreach (JToken item in (JArray)token)
                    {
                        array.Add(Convert(item));
                    }
                    return array;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }

    /// <summary>
    /// A JSON array: its values in order, of the kinds a JSONObject holds.
    /// </summary>
    public class JSONArray : List<object>
    {
    }
}
