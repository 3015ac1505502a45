using com.ibm.team.process.common;
using com.ibm.team.repository;
using com.ibm.team.repository.common;

namespace com.ibm.team.scm.common
{
    /// <summary>
    /// Folder grouping components by owner; ContributorOwned tells which owner property is set.
    /// </summary>
    public class ComponentFolderWorkingCopy
    {
        //used for process area folders, where the owner folder info is relevant.
        public ComponentFolderWorkingCopy(ProjectAreaWorkingCopy projectArea)
        {
            OwnerProjectArea = projectArea;
            // The repository is taken from the project area's parent, so projectArea must not be
            // null.
            Repository = projectArea.Parent;
            ContributorOwned = false;
        }

        //used for a user's or user's group folders
        public ComponentFolderWorkingCopy(ITeamRepository repository, Contributor contributor)
        {
            OwnerContributor = contributor;
            Repository = repository;
            ContributorOwned = true;
        }

        public ProjectAreaWorkingCopy OwnerProjectArea { get; private set; }
        public Contributor OwnerContributor { get; private set; }

        public ITeamRepository Repository { get; private set; }
        public bool ContributorOwned { get; private set; }
    }
}
