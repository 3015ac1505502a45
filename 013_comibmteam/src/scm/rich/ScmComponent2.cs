using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.rich.rest.dto
{
    /// <summary>
    /// A component as the SCM rich client service describes it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rich.rest.dto")]
    public class ScmComponent2 : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public String Name { get; set; }
    }
}
