using System;
using System.Runtime.Serialization;

namespace com.ibm.team.scm
{
    /// <summary>
    /// A user property of a versionable: a name and its value.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm")]
    public class Property
    {
        [DataMember(Name = "key")]
        public String Key { get; set; }

        [DataMember(Name = "value")]
        public String Value { get; set; }
    }
}
