using System;
using System.Runtime.Serialization;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm;

namespace com.ibm.team.filesystem.rest.client.core
{
    /// <summary>
    /// A repository the SCM daemon knows: its URI, its id and whether it is logged in.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class TeamRepositoryDTO : Value
    {
        [DataMember(Name = "repositoryURI", Order = 1)]
        public String RepositoryURI { get; set; }

        [DataMember(Name = "repositoryItemIdId", Order = 2)]
        public String RepositoryItemIdId { get; set; }

        [DataMember(Name = "stateLoggedIn", Order = 3)]
        public bool StateLoggedIn { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class TeamRepositoriesDTO : Value
    {
        [DataMember(Name = "repositories", Order = 1)]
        public TeamRepositoryDTO[] Repositories { get; set; }
    }

    /// <summary>
    /// The path of a versionable in a workspace: the names of the folders down to it and its
    /// own name.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class ScmPath : Value
    {
        [DataMember(Name = "versionable", Order = 1)]
        public Versionable Versionable { get; set; }

        [DataMember(Name = "segments", Order = 2)]
        public String[] Segments { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class ScmPathList : Value
    {
        [DataMember(Name = "paths", Order = 1)]
        public ScmPath[] Paths { get; set; }
    }

    /// <summary>
    /// The versionables (ids, types and their namespaces, read together) of a component whose
    /// paths in the context (a workspace) are wanted.
    /// </summary>
    public class ParmsGetPaths : IParameterWrapper
    {
        public string contextItemId;
        public string contextItemType;
        public string contextItemNamespace;
        public string componentItemId;
        public string[] versionableItemIds;
        public string[] versionableItemTypes;
        public string[] versionableItemNamespaces;
    }
}
