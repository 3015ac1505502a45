/*
 * Describes a permission as a Value data contract with id, description and name strings. It also
 * holds child PermissionDTO entries, which let one object hold a tree.
 */
namespace com.ibm.team.process.@internal.common.rest
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="PermissionDTO", Namespace="com.ibm.team.process.internal.common.rest")]
    public class PermissionDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMemberAttribute(Name="id", Order=1)]
        public string Id
        {
            get; set;
        }
        [DataMemberAttribute(Name="description", Order=2)]
        public string Description
        {
            get; set;
        }
        [DataMemberAttribute(Name="name", Order=3)]
        public string Name
        {
            get; set;
        }
        /// <summary>
        /// This member is recursive. Deserialization leaves Items null when the member is absent.
        /// </summary>
        [DataMemberAttribute(Name="items", Order=4)]
        public PermissionDTO[] Items
        {
            get; set;
        }
    }
}
