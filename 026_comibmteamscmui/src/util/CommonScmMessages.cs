/*
 * Exposes five SCM confirmation texts as public static string fields, copied from
 * SCMUILibraryResources when the class is initialized. They cover replacing components in a stream
 * or a workspace, and unloading or removing a component.
 */
namespace com.ibm.team.scm.ui.util {
    
    
    /// <summary>
    /// Class with Common SCM message specific to the SCM plugin
    /// </summary>
    public class CommonScmMessages {
        
        public static string CONFIRM_REPLACE_COMPONENT_TITLE = com.ibm.team.scm.ui.resources.SCMUILibraryResources.CONFIRM_REPLACE_COMPONENT_TITLE;
        
        public static string CONFIRM_REPLACE_COMPONENTS_STREAM_MESSAGE = com.ibm.team.scm.ui.resources.SCMUILibraryResources.CONFIRM_REPLACE_COMPONENTS_STREAM_MESSAGE;
        
        public static string CONFIRM_REPLACE_COMPONENTS_WORKSPACE_MESSAGE = com.ibm.team.scm.ui.resources.SCMUILibraryResources.CONFIRM_REPLACE_COMPONENTS_WORKSPACE_MESSAGE;
        
        public static string CONFIRM_UNLOAD_TITLE = com.ibm.team.scm.ui.resources.SCMUILibraryResources.CONFIRM_UNLOAD_TITLE;
        
        public static string UNLOAD_REMOVE_COMPONENT_MESSAGE = com.ibm.team.scm.ui.resources.SCMUILibraryResources.UNLOAD_REMOVE_COMPONENT_MESSAGE;
        
        /// <summary>
        /// Instances hold no state, because every field is static.
        /// </summary>
        public CommonScmMessages() {
        }
    }
}
