using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.resource
{
    /// <summary>
    /// The answer to a change of a resource's properties: its properties as they are now.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class ResourcePropertyChangeResultDTO : Value
    {
        [DataMember(Name = "resourceProperties", Order = 1)]
        public ResourcePropertiesDTO ResourceProperties { get; set; }
    }
}
