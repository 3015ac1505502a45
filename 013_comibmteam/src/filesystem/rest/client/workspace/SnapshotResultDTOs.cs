using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.workspace
{
    /// <summary>
    /// The snapshot (baseline set) that was made.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.workspace")]
    public class CreateBaselineSetResultDTO : Value
    {
        [DataMember(Name = "baselineSet", Order = 1)]
        public BaselineSetDTO BaselineSet { get; set; }
    }

    public partial class CreateBaselineResultDTO
    {
        /// <summary>
        /// The components (of their workspaces) that hold conflicts, so no baseline was made.
        /// </summary>
        [DataMember(Name = "configurationsWithConflicts", Order = 4)]
        public WorkspaceComponentDTO[] ConfigurationsWithConflicts { get; set; }
    }
}
