/*
 * Shared values for the picker: icon file names under a relative images folder, and one separator
 * item named with the separator text resource. The picker and both converters compare list entries
 * to this single instance by reference to recognise the separator.
 */
namespace com.ibm.team.scm.ui.usercontrols.workspacestreampicker
{
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;

    public class WorkspaceStreamPickerConstants
    {
        public const string RELATIVEPATH = "..\\..\\images\\";
        public const string STREAM_ICON = "stream_obj.gif";
        public const string WORKSPACE_ICON = "workspace_obj.gif";
        public const string SEPARATOR_ICON = "Jazz_16.gif";
        static WorkspaceStreamItem dummyWorkspace = null;
        public static WorkspaceStreamItem DUMMY_WORKSPACE
        {
            get
            {
                // Built on first access and reused, so every caller gets the same object.
                if (dummyWorkspace == null)
                {
                    BasicWorkspaceDetails detailSeparator = new BasicWorkspaceDetails();
                    detailSeparator.setWorkspaceName(SCMUILibraryResources.RepositoryMatchesSeparator);
                    dummyWorkspace = new WorkspaceStreamItem(detailSeparator);
                }
                return dummyWorkspace;
            }
        }
    }
}
