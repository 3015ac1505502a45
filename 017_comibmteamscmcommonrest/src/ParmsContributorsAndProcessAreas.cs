using com.ibm.team.foundation.dtos;

namespace com.ibm.team.scm.common.rest
{
    public class ParmsGetContributors : IParameterWrapper
    {
        public string[] contributorItemIds;
    }

    /// <summary>
    /// The process areas by item id; the three arrays are read together (the item type name,
    /// "ProjectArea" or "TeamArea", and its namespace).
    /// </summary>
    public class ParmsGetProcessAreas : IParameterWrapper
    {
        public string[] processAreaItemIds;
        public string[] processAreaItemName;
        public string[] processAreaItemNamespace;
    }

    /// <summary>
    /// The components whose owner is one of the items (contributors, project or team areas), or
    /// with one of the ids; none of either: every component of the repository.
    /// </summary>
    public class ParmsGetComponents : IParameterWrapper
    {
        public string[] ownerItemIds;
        public string[] componentItemIds;
    }
}
