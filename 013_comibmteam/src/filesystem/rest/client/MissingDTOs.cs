namespace com.ibm.team.scm.dto
{
    /// <summary>
    /// Base of the descriptors of an operation on repository workspaces.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.scm.dto")]
    public class WorkspaceOperationDescriptor : com.ibm.team.repository.dtos.Value {
    }
}

namespace com.ibm.team.filesystem.rest.client.changeset {
    /// <summary>
    /// The update report of one component within a StructuredWorkspaceUpdateReportDTO.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.filesystem.rest.client.changeset")]
    public class StructuredComponentUpdateReportDTO : com.ibm.team.repository.dtos.Value {
    }
}

namespace com.ibm.team.filesystem.rest.client.changeset {
    /// <summary>
    /// The answer of a deliver.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.filesystem.rest.client.changeset")]
    public partial class DeliverResultDTO : com.ibm.team.repository.dtos.Value {
    }
}

namespace com.ibm.team.filesystem.rest.client.changeset {
    /// <summary>
    /// The answer of a suspend of change sets (and of a submit for review, which can suspend them).
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.filesystem.rest.client.changeset")]
    public partial class SuspendResultDTO : com.ibm.team.repository.dtos.Value {
    }
}
