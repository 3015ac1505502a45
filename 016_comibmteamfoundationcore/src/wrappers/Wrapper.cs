using System;

namespace com.ibm.team.foundation.core.wrappers
{
    /*
     Wrappers for IDataObjects
    */  
    public abstract class Wrapper
    {
        /// <summary>
        /// The Wrapper's server uri
        /// </summary>
        public abstract String RepositoryURL { get;}
        
        public Wrapper()
        {
            // Subclasses that support favorites must set this to true after the base constructor
            // runs.
            this.SupportsFavorites = false;
        }

        /// <summary>
        /// Arg Validation
        /// </summary>
        protected static void AssertNotNullOrEmpty(string name, string arg)
        {
            if (string.IsNullOrEmpty(arg))
                throw new ArgumentNullException(name + " must not be null or empty");
        }

        protected static void AssertNotNull(string name, object arg)
        {
            if (arg == null)
                throw new ArgumentNullException(name + " must not be null or empty");
        }

        /*===== Wrapper Properties =====*/
        /// <summary>
        /// Context currently operating within
        /// </summary>
        public WrapperContext? ContextHint { get; set; }

        /// <summary>
        /// The view the opertation is being initiated from
        /// </summary>
        public WrapperViewContext? ViewHint { get; set; }

        /// <summary>
        /// does Wrapper support Favorites feature ?
        /// </summary>
        public Boolean SupportsFavorites { get; set; }

        /// <summary>
        /// returns wrapper data 
        /// </summary>
        public virtual WrapperData GetWrapperData()
        {
            // Only RepoURL is filled in here. Overrides supply the other fields.
            return new WrapperData()
            {
                RepoURL = this.RepositoryURL
            };
        }
    }
   
    public class WrapperData
    {
        /// <summary>
        /// Wrapper's server uri
        /// </summary>
        public String RepoURL { get; set; }

        /// <summary>
        /// Wrapper's repositoryId
        /// </summary>
        public String RepoId { get; set; }

        /// <summary>
        /// Name of the Wrapper data if any
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Identifier for the ANY wrapper object
        /// </summary>
        public String ItemId { get; set; }

        /// <summary>
        /// TyoeId for the ANY wrapper object
        /// </summary>
        public String TypeId { get; set; }

        /// <summary>
        /// Owning proj area for the wrapper object
        /// </summary>
        public String OwiningPA { get; set; }

        /// <summary>
        /// image resource representing the wrapper
        /// </summary>
        public Uri IconUri { get; set; }

        public static string CombineIds(string id1, string id2)
        {
            // For example, "a" and "b" give "a::b". An id that itself contains "::" cannot be
            // split back out by GetItemIds.
            return String.Format("{0}::{1}", id1, id2);
        }
        public static bool GetItemIds(string combinedString, out string itemid, out string queryId)
        {
            itemid = queryId = null;
            string[] splitIds;
            if(!String.IsNullOrEmpty(combinedString))
            {
                // Empty parts are dropped, so "::b" yields a single part and the method returns
                // false.
                splitIds = combinedString.Split(new string[] { "::" }, System.StringSplitOptions.RemoveEmptyEntries);
                // Both outputs stay null unless exactly two non-empty parts are present.
                if (splitIds.Length == 2)
                {
                    itemid = splitIds[0];
                    queryId = splitIds[1];
                    return true;
                }
            }
            return false;
        }
    }
   
    /// <summary>
    /// The context in which the wrapper is being initiated
    /// </summary>
    public enum WrapperContext
    {
        CHANGE_LOCAL,
        CHANGE_CONFLICT,
        CHANGE_OUTGOING,
        CHANGE_INCOMING,
        CHANGE_SUSPENDED,
        CHANGESET_INCOMING,
        CHANGESET_OUTGOING,
        CHANGESET_SUSPENDED,
        CHANGESET_CONTENT,
        /// <summary>
        /// A change set in a list kept in the order it was read (the history view).
        /// </summary>
        ORDER_BY_NONE,
        /// <summary>
        /// UNDEFINED is last here, unlike WrapperViewContext where it is the default value 0.
        /// </summary>
        UNDEFINED,
        // The contexts the pending changes and search views give their wrappers: ChangeSet is the
        // one a change set is made with, WorkItem that of the change set of a work item node.
        ChangeSet,
        WorkItem,
        BASELINE_CHANGESET,
        COLLAPSED,
        FFWD,
        STATE3,
        /// <summary>
        /// An unresolved change that a merge may have touched (its last merge state).
        /// </summary>
        UNRESOLVED,
        // The same contexts under the names other parts give them: the pending changes view
        // (027), whose local changes are its unresolved items, and the SCM UI's handlers (014).
        Unresolved = CHANGE_LOCAL,
        LOCAL_CHANGE = CHANGE_LOCAL,
        LocalChanges = CHANGE_LOCAL,
        Conflict = CHANGE_CONFLICT,
        CONFLICT = CHANGE_CONFLICT,
        Conflicts = CHANGE_CONFLICT,
        Outgoing = CHANGE_OUTGOING,
        OUTGOING = CHANGE_OUTGOING,
        Changes = CHANGE_OUTGOING,
        Incoming = CHANGE_INCOMING,
        INCOMING = CHANGE_INCOMING,
        Staging = CHANGE_INCOMING,
        Suspended = CHANGE_SUSPENDED,
        IncomingChangeSet = CHANGESET_INCOMING,
        OutgoingChangeSet = CHANGESET_OUTGOING,
        SuspendedChangeSet = CHANGESET_SUSPENDED
    };
    

    /// <summary>
    /// Identifies the view originally responsible for RTC wrapper creation
    /// </summary>
    public enum WrapperViewContext
    {
        /// <summary>
        /// Being first, UNDEFINED is the default value of this enum.
        /// </summary>
        UNDEFINED,
        PENDING_CHANGES,
        CHANGESET_EXPLORER,
        HISTORY,
        /// <summary>
        /// A change set shown with its author.
        /// </summary>
        CHANGE_SET_WITH_AUTHOR,
        CHANGE_SUMMARY,
        TEAM_ARTIFACT,
        WORKITEM,
        REPOSITORY_FILE_BROWSER,
        TEAM_ADVISOR,
        // The views of the pending changes and search parts.
        OUTGOING_CHANGES,
        COMPONENT_TREE,
        SEARCH_RESULT_CONTEXT,
        SNAPSHOT,
        WSXML_FLOW,
        ALL,
        SANDBOX_EXPLORER,
        EDITOR,
        WINDOWS_EXPLORER,
        FAVORITES,
        PLAN_MODE,
        RESOURCE_PLANNING,
        THUMBNAIL,
        TREE_ITEM,
        ViewOpenWorkItem,
        // The SCM UI's hints: a workspace opened in its editor or in the timeline editor, an item
        // of the editor framework, and the parts of an item a view shows (label, icon).
        VIEW,
        TimelineEditor,
        FRAMEWORKNODE_EXTENSION,
        LABEL,
        ICON,
        // The work item navigator: removing work items from a change set there asks once for
        // confirmation instead of showing the selection dialog (038).
        Navigator,
        // The same views under the names other parts give them: the pending changes view (027;
        // 014's ignore menus), the repository file browser and its editor (011; 014's load as),
        // and the team artifacts view (014's workspace menu).
        AdvancedCheckout = PENDING_CHANGES,
        Local = PENDING_CHANGES,
        WORKSPACE = PENDING_CHANGES,
        Wide = REPOSITORY_FILE_BROWSER,
        ATTACHMENT = REPOSITORY_FILE_BROWSER,
        Document = EDITOR,
        EXPLORER_TREE_VIEW = TEAM_ARTIFACT
    }
 
}
