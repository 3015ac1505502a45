using System.Runtime.Serialization;

namespace com.ibm.team.repository.dtos
{
    /// <summary>
    /// Base of every data transfer object that a REST service of the repository server sends or
    /// receives; each subclass names its own wire members with DataMember.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.repository.dtos")]
    public class Value
    {
    }
}
