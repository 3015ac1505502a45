/*
 * Event payload marked as a data contract, so DataContractSerializer writes only the DataMember
 * fields: sandboxPath, isCorrupt and needsMigration. The static TYPE string names the event and is
 * never serialized.
 */
using System.Runtime.Serialization;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.service.rest
{
    [System.Runtime.Serialization.DataContract]
    public class RestCorruptCopyFileAreaEvent : IParameterWrapper
    {
        public static string TYPE = "CorruptCFAEvent";
        
        [System.Runtime.Serialization.DataMember]
        public string sandboxPath;
        
        [System.Runtime.Serialization.DataMember]
        public bool isCorrupt;

        [System.Runtime.Serialization.DataMember]
        public bool needsMigration;
    }
}
