/*
 * Request parameter holders, one class per request, each implementing IParameterWrapper and
 * carrying only public fields and constants. Callers set the fields directly, and nothing here
 * checks or defaults them beyond C# field defaults.
 */
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.scm.common.rest {
    public class ParmsGetAllInRepositoryItemHistory : IParameterWrapper{
    	public string componentItemId;
    	public string versionableItemNamespace;
    	public string versionableItemType;
    	public string versionableItemId;
    	/// <summary>
    	/// The number fields start at 0, the bools at false and the string fields at null until
    	/// set.
    	/// </summary>
    	public int desiredPageSize;
    	public bool requireMergeGraph;
    	public bool showUndoneChanges;
    }

    public class ParmsGetVersionables : IParameterWrapper{
        public string contextItemNamespace;
        public string contextItemType;
        public string contextItemId;
        public string componentItemId;
        public string[] paths;
    }

    public class ParmsGetVersionableChildren : IParameterWrapper{
        public string contextItemNamespace;
        public string contextItemType;
        public string contextItemId;
        public string componentItemId;
        /// <summary>
        /// The namespaces, types and ids come as three separate arrays, and nothing here makes them
        /// the same length or keeps them lined up by index.
        /// </summary>
        public string[] versionableItemNamespaces;
        public string[] versionableItemTypes;
        public string[] versionableItemIds;
    }

    public class ParmsGetChangeSetLocations : IParameterWrapper
    {
        /// <summary>
        /// These limits are plain constants, and no code in this class checks any array length
        /// against them.
        /// </summary>
        public const int MAX_CHANGESETS = 256;

        public const int MAX_TARGETS = 512;

        public string[] changeSetItemIds;

        public string[] workspaceItemIds;

        public string[] snapshotItemIds;
    }

    public class ParmsGetIntermediateHistory: IParameterWrapper {
        public string versionableItemNamespace;
        public string versionableItemType;
        public string versionableItemId;
        public string changeSetItemId;
    }

    public class ParmsGetVersionablePermissions : IParameterWrapper
    {
        /// <summary>
        /// Like the limits above, this is only a constant and nothing in the class enforces it.
        /// </summary>
        public const int MAX_VERSIONABLES = 2048;
        public string componentId;
        public string[] versionableItemId;
        public string[] versionableItemType;
        public string[] versionableItemTypeNamespace;
    }

    public class ParmsGetConsolidatedChanges: IParameterWrapper
    {
        public string[] changeSetIds;
        public int pageSize;
        /// <summary>
        /// Because this is an int, a new instance starts with a page descriptor of 0.
        /// </summary>
        public int nextPageDescriptor;
    }

    public class ParmsConsolidatedParentPaths: IParameterWrapper
    {
        public string contextItemNamespace;
        public string contextItemType;
        public string contextItemId;
        public string[] changeSetIds;
        public string[] parentIds;
        public string[] changedParentIds;
    }
}
