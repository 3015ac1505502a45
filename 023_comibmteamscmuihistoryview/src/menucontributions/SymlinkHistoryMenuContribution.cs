using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.historyview.handlers;

namespace com.ibm.team.scm.ui.historyview.menucontributions
{
    /// <summary>
    /// Adds the show-in-history entry to the context menu of a symbolic link: a link of the
    /// repository files, or a change to a link in the pending changes (whose wrapper is a folder's,
    /// its change telling the link).
    /// </summary>
    public class SymlinkHistoryMenuContribution : MenuContribution
    {
        private readonly IHistoryViewPackage historyViewPackage;

        public SymlinkHistoryMenuContribution(IHistoryViewPackage historyViewPackage)
        {
            this.historyViewPackage = historyViewPackage;
        }

        public override ContributedMenuItem CreateMenuItem(object element)
        {
            FileItemWrapper link = GetSymlink(element);
            if (link == null)
            {
                return null;
            }
            return ComponentHistoryMenuContribution.CreateHistoryMenuItem(new ChangeSetSymlinkHandler(historyViewPackage, link));
        }

        /// <summary>
        /// The link as a file of its component; null when the element is no link.
        /// </summary>
        private static FileItemWrapper GetSymlink(object element)
        {
            if (element is SymbolicLinkItemWrapper)
            {
                return ((SymbolicLinkItemWrapper)element).ConvertToFileItemWrapper();
            }
            FolderWrapper folder = element as FolderWrapper;
            if (folder == null || folder.ComponentWrapper == null)
            {
                return null;
            }
            string name = null;
            if (folder.DescribingDTO is LocalChangeSyncDTO && FilesystemClient.IsSymLink((LocalChangeSyncDTO)folder.DescribingDTO))
            {
                name = ((LocalChangeSyncDTO)folder.DescribingDTO).Name;
            }
            else if (folder.DescribingDTO is ChangeSyncDTO && FilesystemClient.IsSymLink((ChangeSyncDTO)folder.DescribingDTO))
            {
                name = ((ChangeSyncDTO)folder.DescribingDTO).VersionableName;
            }
            else if (folder.DescribingDTO is ConflictSyncDTO && FilesystemClient.IsSymLink((ConflictSyncDTO)folder.DescribingDTO))
            {
                name = ((ConflictSyncDTO)folder.DescribingDTO).Name;
            }
            else
            {
                return null;
            }
            return new FileItemWrapper(folder.ComponentWrapper, folder.FolderId, name, (string)null, folder.DescribingDTO);
        }
    }
}
