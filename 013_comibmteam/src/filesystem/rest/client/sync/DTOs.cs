/*
 * Declares data-transfer classes for file system sync and change sets, planning, work items and
 * SCM, which carry plain values through data contract serialization. Each property is mapped to a
 * fixed wire name by DataMember Name and placed in sequence by Order. Renaming a C# property
 * leaves the wire format intact, but editing a Name string or Order value changes it. Some classes
 * nest others: the contributor list holds ContributorSyncDTO entries, the workspace update report
 * holds component reports, and the conflict item holds shareables. No class holds logic or checks
 * values, so a member missing from the input keeps its default: null for strings and arrays, false
 * for bool, zero for int.
 */
namespace com.ibm.team.filesystem.rest.client.sync {
    /// <summary>
    /// The Namespace given here becomes the contract's XML namespace, so it has to match on both
    /// sides; ContributorListSyncDTO uses the same one because it nests this type.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.filesystem.rest.client.sync")]
    public class ContributorSyncDTO : com.ibm.team.repository.dtos.Value {
        
        /// <summary>
        /// Order sets each member's position in serialized output, so Name and Order must stay
        /// paired the same way on both sides of the exchange.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="name", Order=1)]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="userId", Order=2)]
        public string UserId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="emailAddress", Order=3)]
        public string EmailAddress { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="contributorItemId", Order=4)]
        public string ContributorItemId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="repositoryUrl", Order=5)]
        public string RepositoryUrl { get; set; }
    }
}

namespace com.ibm.team.apt.rest.dto {
    /// <summary>
    /// StateDTO derives from this class, so any member added here also appears in every serialized
    /// StateDTO.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
    public class UIItemDTO : com.ibm.team.repository.dtos.Value {
        
        /// <summary>
        /// ItemId and ItemType are plain strings; nothing here checks that they refer to an
        /// existing item or type.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="itemId", Order=1)]
        public string ItemId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="itemType", Order=2)]
        public string ItemType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="label", Order=3)]
        public string Label { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="iconURL", Order=4)]
        public string IconURL { get; set; }
    }
}

namespace com.ibm.team.workitem.rest.dto {
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.workitem.rest.dto")]
    public class PickerDescriptionDTO : com.ibm.team.repository.dtos.Value {
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="title", Order=1)]
        public string Title { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="url", Order=2)]
        public string Url { get; set; }
        
        /// <summary>
        /// The size hints are strings, not numbers, so a reader has to parse them and handle a null
        /// or non-numeric value itself.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="widthHint", Order=3)]
        public string WidthHint { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="heightHint", Order=4)]
        public string HeightHint { get; set; }
        
        /// <summary>
        /// The C# property is named Namespace while the wire name stays "namespace", so the
        /// contract keeps the lowercase keyword as its member name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="namespace", Order=5)]
        public string Namespace { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name="label", Order=6)]
        public string Label { get; set; }

        /// <summary>
        /// "CREATION" for a picker that creates the linked item, else one that selects it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="pickerType", Order=7)]
        public string PickerType { get; set; }
    }
}

namespace com.ibm.team.filesystem.rest.client.sync {
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.filesystem.rest.client.sync")]
    public class ContributorListSyncDTO : com.ibm.team.repository.dtos.Value {
        
        /// <summary>
        /// When "contributors" is absent from the input, this array is null rather than empty, so
        /// check it before iterating.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="contributors", Order=1)]
        public ContributorSyncDTO[] Contributors { get; set; }
    }
}

namespace com.ibm.team.filesystem.rest.client.changeset {
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.filesystem.rest.client.changeset")]
    public class StructuredComponentConflictItemDTO : com.ibm.team.repository.dtos.Value {
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="conflictedItemId", Order=1)]
        public string ConflictedItemId { get; set; }
        
        /// <summary>
        /// Each element is a ShareableDTO from the core namespace, so that contract must be known
        /// to the serializer for this member to read.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="loadedShareables", Order=2)]
        public com.ibm.team.filesystem.rest.client.core.ShareableDTO[] LoadedShareables { get; set; }
    }
}

namespace com.ibm.team.workitem.rest.dto {
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.workitem.rest.dto")]
    public class CALMServiceDescriptorDTO : com.ibm.team.repository.dtos.Value {
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="title", Order=1)]
        public string Title { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="url", Order=2)]
        public string Url { get; set; }
    }
}

namespace com.ibm.team.scm.dto {
    /// <summary>
    /// This class adds no members and carries only those of WorkspaceOperationDescriptor; its own
    /// contract name is all that sets it apart from its base when serialized.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.scm.dto")]
    public class CompareWorkspacesOperationDescriptor : WorkspaceOperationDescriptor {
    }
}

namespace com.ibm.team.apt.rest.dto {
    /// <summary>
    /// StateDTO serializes exactly the four UIItemDTO members, and only its contract type differs
    /// from the base.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
    public class StateDTO : UIItemDTO {
    }
}

namespace com.ibm.team.filesystem.rest.client.changeset {
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.filesystem.rest.client.changeset")]
    public class StructuredWorkspaceUpdateReportDTO : com.ibm.team.repository.dtos.Value {
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="repositoryUrl", Order=1)]
        public string RepositoryUrl { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="repositoryName", Order=2)]
        public string RepositoryName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="workspaceName", Order=3)]
        public string WorkspaceName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="workspaceItemId", Order=4)]
        public string WorkspaceItemId { get; set; }
        
        /// <summary>
        /// A report that lacks "hasConflicts" deserializes with false here, which reads the same as
        /// an explicit "no conflicts".
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="hasConflicts", Order=5)]
        public bool HasConflicts { get; set; }
        
        /// <summary>
        /// Holds one report per component; it is null, not empty, when the member is missing.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="components", Order=6)]
        public StructuredComponentUpdateReportDTO[] Components { get; set; }
    }
}

namespace com.ibm.team.apt.rest.dto {
    [System.Runtime.Serialization.DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
    public class TeamMemberWorkEnvironmentDTO : com.ibm.team.repository.dtos.Value {
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="contributor", Order=1)]
        public string Contributor { get; set; }
        
        /// <summary>
        /// Assignment is a plain int with no range check, and a missing member reads as 0.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="assignment", Order=2)]
        public int Assignment { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="usesDefaultLocation", Order=3)]
        public bool UsesDefaultLocation { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="usesDefaultAssignment", Order=4)]
        public bool UsesDefaultAssignment { get; set; }
        
        /// <summary>
        /// One WorkdayDTO per day of the work week.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="workDays", Order=5)]
        public WorkdayDTO[] WorkDays { get; set; }
        
        /// <summary>
        /// Absences arrive as plain strings; this class does not parse or check their format.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name="absences", Order=6)]
        public string[] Absences { get; set; }
    }
}
