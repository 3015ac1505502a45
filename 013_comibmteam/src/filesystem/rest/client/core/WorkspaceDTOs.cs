using System;
using System.Runtime.Serialization;
using com.ibm.team.repository;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm.rich.rest.dto;
using Newtonsoft.Json;

namespace com.ibm.team.filesystem.rest.client.core
{
    /// <summary>
    /// A workspace or stream with its components and flow targets, as the file system service
    /// describes it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class WorkspaceDetailsDTO : Value
    {
        [DataMember(Name = "repositoryURL", Order = 1)]
        public String RepositoryURL { get; set; }

        [DataMember(Name = "itemId", Order = 2)]
        public String ItemId { get; set; }

        [DataMember(Name = "name", Order = 3)]
        public String Name { get; set; }

        [DataMember(Name = "description", Order = 4)]
        public String Description { get; set; }

        [DataMember(Name = "stream", Order = 5)]
        public bool Stream { get; set; }

        [DataMember(Name = "owner", Order = 6)]
        [JsonConverter(typeof(ItemHandleConverter))]
        public IAuditableHandle Owner { get; set; }

        [DataMember(Name = "flowEntries", Order = 7)]
        public WorkspaceFlowEntryDTO[] FlowEntries { get; set; }

        [DataMember(Name = "components", Order = 8)]
        public WorkspaceComponentDTO[] Components { get; set; }

        /// <summary>
        /// Who may read the workspace or stream.
        /// </summary>
        [DataMember(Name = "readScope", Order = 9)]
        public ReadScopeDTO ReadScope { get; set; }
    }

    /// <summary>
    /// The read access of a workspace or stream: its scope (VisibilityData's names) and the
    /// project or team area it is limited to.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class ReadScopeDTO : Value
    {
        [DataMember(Name = "readScope", Order = 1)]
        public String ReadScope { get; set; }

        [DataMember(Name = "processAreaItemId", Order = 2)]
        public String ProcessAreaItemId { get; set; }
    }

    /// <summary>
    /// One flow target of a workspace: the workspace or stream it flows with, whether it is the
    /// default and the current one, and the components it is limited to (none: all).
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class WorkspaceFlowEntryDTO : Value
    {
        [DataMember(Name = "repositoryURL", Order = 1)]
        public String RepositoryURL { get; set; }

        [DataMember(Name = "workspaceItemId", Order = 2)]
        public String WorkspaceItemId { get; set; }

        [DataMember(Name = "defaultFlow", Order = 3)]
        public bool DefaultFlow { get; set; }

        [DataMember(Name = "currentFlow", Order = 4)]
        public bool CurrentFlow { get; set; }

        [DataMember(Name = "scopedComponentItemIds", Order = 5)]
        public String[] ScopedComponentItemIds { get; set; }
    }

    /// <summary>
    /// A component of a workspace with its owner and read access.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class WorkspaceComponentDTO : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public String Name { get; set; }

        [DataMember(Name = "owner", Order = 3)]
        [JsonConverter(typeof(ItemHandleConverter))]
        public IAuditableHandle Owner { get; set; }

        /// <summary>
        /// Who may read the component (see VisibilityData's scopes), and the project area a
        /// project scope defers to.
        /// </summary>
        [DataMember(Name = "visibility", Order = 4)]
        public String Visibility { get; set; }

        [DataMember(Name = "projectAreaVisibility", Order = 5)]
        public String ProjectAreaVisibility { get; set; }

        /// <summary>
        /// The baseline the component is at in the workspace, when it has one.
        /// </summary>
        [DataMember(Name = "baseline", Order = 6)]
        public BaselineDTO Baseline { get; set; }
    }

    /// <summary>
    /// A workspace whose details are asked for, with what the answer is to hold.
    /// </summary>
    public class QueryWorkspace
    {
        public QueryWorkspace(String repositoryURL, String workspaceItemId, bool includeComponentHierarchy, bool refresh)
        {
            RepositoryURL = repositoryURL;
            WorkspaceItemId = workspaceItemId;
            IncludeComponentHierarchy = includeComponentHierarchy;
            Refresh = refresh;
        }

        public String RepositoryURL { get; private set; }
        public String WorkspaceItemId { get; private set; }
        public bool IncludeComponentHierarchy { get; private set; }
        public bool Refresh { get; private set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class GetBaselinesDTO : Value
    {
        [DataMember(Name = "baselinesInRepository", Order = 1)]
        public BaselineDTO[] BaselinesInRepository { get; set; }

        [DataMember(Name = "baselineHistoryEntriesInWorkspace", Order = 2)]
        public BaselineHistoryEntryDTO[] BaselineHistoryEntriesInWorkspace { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class ScmComponent2List : Value
    {
        [DataMember(Name = "components", Order = 1)]
        public ScmComponent2[] Components { get; set; }
    }

    /// <summary>
    /// Where a folder of a sandbox is shared: the repository, the workspace (context) and the
    /// component, and the shared root folder.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class ShareDTO : Value
    {
        [DataMember(Name = "sandboxPath", Order = 1)]
        public String SandboxPath { get; set; }

        [DataMember(Name = "path", Order = 2)]
        public PathDTO Path { get; set; }

        [DataMember(Name = "repositoryId", Order = 3)]
        public String RepositoryId { get; set; }

        [DataMember(Name = "repositoryURL", Order = 4)]
        public String RepositoryURL { get; set; }

        [DataMember(Name = "contextItemId", Order = 5)]
        public String ContextItemId { get; set; }

        [DataMember(Name = "contextName", Order = 6)]
        public String ContextName { get; set; }

        [DataMember(Name = "isWorkspaceContext", Order = 7)]
        public bool IsWorkspaceContext { get; set; }

        [DataMember(Name = "componentItemId", Order = 8)]
        public String ComponentItemId { get; set; }

        [DataMember(Name = "componentName", Order = 9)]
        public String ComponentName { get; set; }

        [DataMember(Name = "rootVersionableItemId", Order = 10)]
        public String RootVersionableItemId { get; set; }
    }

    /// <summary>
    /// What loading would do: the problems it found before anything is written.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class LoadEvaluationDTO : Value
    {
        [DataMember(Name = "outOfSyncShares", Order = 1)]
        public ShareDTO[] OutOfSyncShares { get; set; }

        [DataMember(Name = "collisions", Order = 2)]
        public CollisionDTO[] Collisions { get; set; }

        [DataMember(Name = "invalidLoadRequests", Order = 3)]
        public InvalidLoadRequestDTO[] InvalidLoadRequests { get; set; }

        [DataMember(Name = "overlappingLoadRequests", Order = 4)]
        public InvalidLoadRequestDTO[] OverlappingLoadRequests { get; set; }
    }

    /// <summary>
    /// Whether the workspace's shares in the sandbox are in sync, and what loading it would meet.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class VerifyInSyncResultDTO : LoadEvaluationDTO
    {
    }

    /// <summary>
    /// Two or more items that would be loaded to the same place (or names that differ only in case).
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class CollisionDTO : Value
    {
        [DataMember(Name = "detail", Order = 1)]
        public String Detail { get; set; }

        [DataMember(Name = "loadLocations", Order = 2)]
        public LoadLocationDTO[] LoadLocations { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class LoadLocationDTO : Value
    {
        [DataMember(Name = "componentItemId", Order = 1)]
        public String ComponentItemId { get; set; }

        [DataMember(Name = "path", Order = 2)]
        public String Path { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class InvalidLoadRequestDTO : Value
    {
        [DataMember(Name = "componentItemId", Order = 1)]
        public String ComponentItemId { get; set; }

        [DataMember(Name = "reason", Order = 2)]
        public String[] Reason { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class ScmProcessArea : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public String Name { get; set; }
    }

    /// <summary>
    /// The handles a workspace, stream or component names its owner or read context with.
    /// </summary>
    public interface IContributorHandle : IAuditableHandle { }

    public interface IProcessAreaHandle : IAuditableHandle { }

    public interface IProjectAreaHandle : IProcessAreaHandle { }

    public interface ITeamAreaHandle : IProcessAreaHandle { }

    public abstract class AuditableHandle : IAuditableHandle
    {
        protected AuditableHandle(String itemId) { ItemId = itemId; }

        public String ItemId { get; private set; }

        public abstract String TypeName { get; }
    }

    public class ContributorHandle : AuditableHandle, IContributorHandle
    {
        public const String TYPE = "com.ibm.team.repository.Contributor";
        public ContributorHandle(String itemId) : base(itemId) { }
        public override String TypeName { get { return TYPE; } }
    }

    public class ProjectAreaHandle : AuditableHandle, IProjectAreaHandle
    {
        public const String TYPE = "com.ibm.team.process.ProjectArea";
        public ProjectAreaHandle(String itemId) : base(itemId) { }
        public override String TypeName { get { return TYPE; } }
    }

    public class TeamAreaHandle : AuditableHandle, ITeamAreaHandle
    {
        public const String TYPE = "com.ibm.team.process.TeamArea";
        public TeamAreaHandle(String itemId) : base(itemId) { }
        public override String TypeName { get { return TYPE; } }
    }

    /// <summary>
    /// Reads an owner as { "itemId", "typeName" } into the handle of its type, and writes it so.
    /// </summary>
    public class ItemHandleConverter : JsonConverter
    {
        public static IAuditableHandle Create(String typeName, String itemId)
        {
            switch (typeName)
            {
                case ProjectAreaHandle.TYPE: return new ProjectAreaHandle(itemId);
                case TeamAreaHandle.TYPE: return new TeamAreaHandle(itemId);
                default: return new ContributorHandle(itemId);
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(IItemHandle).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Load(reader);
            return Create((String)json["typeName"], (String)json["itemId"]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            IItemHandle handle = (IItemHandle)value;
            writer.WriteStartObject();
            writer.WritePropertyName("itemId");
            writer.WriteValue(handle.ItemId);
            writer.WritePropertyName("typeName");
            writer.WriteValue(handle.TypeName);
            writer.WriteEndObject();
        }
    }
}

namespace com.ibm.team.filesystem.rest.client.core
{
    /// <summary>
    /// What loading did to the sandbox.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class LoadResultDTO : Value
    {
        [DataMember(Name = "sandboxUpdateDilemma", Order = 1)]
        public com.ibm.team.filesystem.rest.client.changeset.SandboxUpdateDilemmaDTO SandboxUpdateDilemma { get; set; }

        [DataMember(Name = "loadedShares", Order = 2)]
        public ShareDTO[] LoadedShares { get; set; }
    }
}

namespace com.ibm.team.filesystem.common.@internal.rest.client.sandbox
{
    /// <summary>
    /// The load rule that would load the workspace into the sandbox as it is loaded now.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.common.internal.rest.client.sandbox")]
    public class SandboxLoadRuleDTO : Value
    {
        [DataMember(Name = "workspaceItemId", Order = 1)]
        public String WorkspaceItemId { get; set; }

        [DataMember(Name = "rule", Order = 2)]
        public String Rule { get; set; }
    }
}
