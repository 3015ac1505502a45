using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using com.ibm.team.filesystem;
using com.ibm.team.repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.ibm.team.scm
{
    /// <summary>
    /// A file, folder or symbolic link of a component. Its TypeName tells which: the server names
    /// the kind in the "type" member, and a copy read from JSON is of that class.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm")]
    [JsonConverter(typeof(VersionableConverter))]
    public class Versionable : Item, IVersionableHandle
    {
        [DataMember(Name = "name")]
        public String Name { get; set; }
    }

    /// <summary>
    /// Reads a versionable as the class that its "type" member names (com.ibm.team.scm.Folder,
    /// com.ibm.team.filesystem.FileItem, com.ibm.team.filesystem.SymbolicLink); without a known
    /// type, as the class asked for.
    /// </summary>
    public class VersionableConverter : JsonConverter
    {
        private static readonly Dictionary<string, Type> TYPES = new Dictionary<string, Type>();

        static VersionableConverter()
        {
            foreach (Type type in new[] { typeof(Versionable), typeof(Folder), typeof(FileItem), typeof(SymbolicLink) })
            {
                TYPES[type.FullName] = type;
            }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Versionable).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject json = JObject.Load(reader);
            Type type;
            if (!TYPES.TryGetValue((string)json["type"] ?? "", out type) || !objectType.IsAssignableFrom(type))
            {
                type = objectType;
            }
            object versionable = Activator.CreateInstance(type);
            serializer.Populate(json.CreateReader(), versionable);
            return versionable;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}

namespace com.ibm.team.filesystem
{
    using com.ibm.team.scm;

    [DataContract(Namespace = "com.ibm.team.filesystem")]
    public class FileItem : Versionable
    {
    }

    [DataContract(Namespace = "com.ibm.team.filesystem")]
    public class SymbolicLink : Versionable
    {
    }
}
