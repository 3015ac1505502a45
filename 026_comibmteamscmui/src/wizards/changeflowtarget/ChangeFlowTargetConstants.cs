/*
 * Holds icon file names and a relative image path for the flow-target picker, plus one shared
 * placeholder workspace row whose name is the separator text.
 */
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.wizards.changeflowtarget
{
    public class ChangeFlowTargetConstants
    {
        // Constants for various Icons
        public const string RELATIVEPATH = @"..\..\images\";
        public const string STREAM_ICON = @"stream_obj.gif";
        public const string WORKSPACE_ICON = @"workspace_obj.gif";
        public const string SEPARATOR_ICON = @"Jazz_16.gif";

        private static WorkspaceViewModel DUMMY_WORKSAPC = null;

        /// <summary>
        /// Created on first access and returned as the same instance afterwards, which lets
        /// FlowTargetDataHandler recognise the separator by reference equality.
        /// </summary>
        public static WorkspaceViewModel DUMMY_WORKSPACE
        {
            get
            {
                if (DUMMY_WORKSAPC == null)
                {
                    DUMMY_WORKSAPC = new WorkspaceViewModel(new com.ibm.team.scm.Workspace()
                    {
                        Name = SCMUILibraryResources.RepositoryMatchesSeparator 
                    });
                }
                return DUMMY_WORKSAPC;
            }
        }
    }
}
