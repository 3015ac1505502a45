using System;

namespace com.ibm.team.filesystem.service.rest
{
    /// <summary>
    /// Consts relating to the filesystem plugin
    /// </summary>
    public static class IFilesystemRestClientConsts
    {
        /// <summary>
        /// Key that is used when specifying a notification for the SyncView
        /// </summary>
        public const string SYNCVIEWDTO_REFRESH_NOTIFICATION_KEY = "SyncViewDTORefreshNotification";
        
        /// <summary>
        /// OBSOLETE Key that is used when specifying a notification for the ignored resources view.
        /// @see programming model framework api 'addNotificationListener'
        /// </summary>
        public const string IGNOREDRESOURCESDTO_REFRESH_NOTIFICATION_KEY = "IgnoredResourcesDTORefreshNotification";

        /// <summary>
        /// OBSOLETE Key that is used when specifying a notification for the locked resources view.
        /// @see programming model framework api 'addNotificationListener'
        /// </summary>
        public const string LOCKEDRESOURCESDTO_REFRESH_NOTIFICATION_KEY = "LockedResourcesDTORefreshNotification";

        /// <summary>
        /// OBSOLETE
        /// Key that is used when specifying a notification for the out-of-sync workspaces view.
        /// @see programming model framework api 'addNotificationListener'
        /// </summary>
        public const string OUTOFSYNCWORKSPACESDTO_REFRESH_NOTIFICATION_KEY = "OutOfSyncWorkspacesDTORefreshNotification";
        /// <summary>
        /// Notification key paired with AcceptQueueDTORefreshEvent.
        /// </summary>
        public const string AcceptQueueDTO_REFRESH_NOTIFICATION_KEY = "AcceptQueueDTORefreshNotification";
        
        /// <summary>
        /// Key that is used when specifying a notification for the SyncView change set item added
        /// </summary>
        public const string SYNCVIEW_NEW_CHANGESET_NOTIFICATION_KEY = "NewChangeSetDTORefreshNotification";

        /// <summary>
        /// String used to denote project-global ignore entries.
        /// </summary>
        public const string IGNORE_SCOPE_PROJECT = "project-global";

        /// <summary>
        /// String used to denote recursive ignore entries.
        /// </summary>
        public const string IGNORE_SCOPE_RECURSIVE = "directory-recursive";

        /// <summary>
        /// String used to denote local ignore entries.
        /// </summary>
        public const string IGNORE_SCOPE_DIRECTORY = "directory-local";

        /// <summary>
        /// String denoting jazzignore ignore file resources.
        /// </summary>
        public const string IGNORE_TYPE_JAZZIGNORE = "jazzignore";

        /// <summary>
        /// String denoting unknown ignore resources.
        /// </summary>
        public const string IGNORE_TYPE_UNKNOWN = "unknown";

        /// <summary>
        /// String used to denote merge resolution type.
        /// </summary>
        public const string FAIL = "fail";

        /// <summary>
        /// String used to denote merge resolution type.
        /// </summary>
        public const string CONTINUE = "continue";

        /// <summary>
        /// String used to denote merge resolution type.
        /// </summary>
        public const string CANCEL = "cancel";

        /// <summary>
        /// String used to denote merge resolution type.
        /// </summary>
        public const string NO = "no";

        /// <summary>
        /// String used to denote merge resolution type.
        /// </summary>
        public const string LOAD = "load";

        /// <summary>
        /// String used to denote merge resolution types.
        /// </summary>
        public const string ADD = "add";

        /// <summary>
        /// String used to denote merge resolution types.
        /// </summary>
        public const string DELETE = "delete";

        /// <summary>
        /// String used to denote merge resolution types.
        /// </summary>
        public const string MOD = "mod";

        /// <summary>
        /// String used to denote merge resolution types.
        /// </summary>
        public const string CONFLICT = "conflict";
		
        /// <summary>
        /// String used to denote merge resolution types.
        /// </summary>
        public const string AUTORESOLVE = "autoresolve";

        /// <summary>
        /// String used to denote merge resolution types.
        /// </summary>
        public const string INCIDENTAL = "incidental";

 
	   /// <summary>
        /// String used to denote merge resolution types.
        /// </summary>
        public const string GAP = "gap";

        /// <summary>
        /// String used to denote content availability states.
        /// </summary>
        public const string ITEM_MISSING = "item_missing";

        /// <summary>
        /// String used to denote content availability states.
        /// </summary>
        public const string PARENT_MISSING = "parent_missing";

        /// <summary>
        /// String used to denote content availability states.
        /// </summary>
        public const string NAME_COLLISION = "name_collision";

        /// <summary>
        /// String used to denote content availability states.
        /// </summary>
        public const string DEPENDS_ON_CHANGE = "depends_on_change";

        /// <summary>
        /// String used to denote content availability states.
        /// </summary>
        public const string HAS_DESCENDANTS = "has_descendants";

        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string ADD_ADD = "add_add";

        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string ADD_DELETE = "add_delete";
        
        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string DELETE_ADD = "delete_add";
        
        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string DELETE_MOVE = "delete_move";

        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string DELETE_MODIFY = "delete_modify";
        
        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string MOVE_MOVE = "move_move";

        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string MOVE_ADD = "move_add";
        
        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string MOVE_DELETE = "move_delete";

        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string MODIFY_MODIFY = "modify_modify";
        
        /// <summary>
        /// String used to denote conflict types.
        /// </summary>
        public const string MODIFY_DELETE = "modify_delete";

        /// <summary>
        /// String used to denote line delimiters.
        /// </summary>
        public const string PLATFORM = "platform";
        
        /// <summary>
        /// String used to denote line delimiters.
        /// </summary>
        public const string NONE = "none";
        
        /// <summary>
        /// String used to denote line delimiters.
        /// </summary>
        public const string CR = "cr";
        
        /// <summary>
        /// String used to denote line delimiters.
        /// </summary>
        public const string LF = "lf";
        
        /// <summary>
        /// String used to denote line delimiters.
        /// </summary>
        public const string CRLF = "crlf";

        /// <summary>
        /// String used to denote flow events.
        /// </summary>
        public const string ADD_FLOW_TARGET = "addFlowTarget";

        /// <summary>
        /// String used to denote flow events.
        /// </summary>
        public const string REMOVE_FLOW_TARGET = "removeFlowTarget";

        /// <summary>
        /// String used to denote flow events.
        /// </summary>
        public const string MODIFY_FLOW_TARGET = "modifyFlowTarget";

        /// <summary>
        /// String used to denote flow events.
        /// </summary>
        public const string ADD_COMPONENT = "addComponent";

        /// <summary>
        /// String used to denote flow events.
        /// </summary>
        public const string REPLACE_COMPONENT = "replaceComponent";

        /// <summary>
        /// String used to denote flow events.
        /// </summary>
        public const string REMOVE_COMPONENT = "removeComponent";


        /// <summary>
        /// String used to denote flow target source types.
        /// </summary>
        public const string WORKSPACE = "workspace";
        
        /// <summary>
        /// String used to denote flow target source types.
        /// </summary>
        public const string BASELINE = "baseline";
        
        /// <summary>
        /// String used to denote flow target source types.
        /// </summary>
        public const string SNAPSHOT = "snapshot";

        /// <summary>
        /// String used to denote the maximum number of threads used to fetch content concurrently
        /// </summary>
        public const int CONTENT_THREADS_MAX = 50;

        /// <summary>
        /// String used to denote the changelog entry type when it is the root node
        /// </summary>
        public const string CHANGELOG_ENTRY_TYPE_ROOT = "clentry_root";

        /// <summary>
        /// String used to denote the changelog entry type when it is the direction node
        /// </summary>
        public const string CHANGELOG_ENTRY_TYPE_DIRECTION = "clentry_direction";

        /// <summary>
        /// String used to denote the changelog entry type when it is the component node
        /// </summary>
        public const string CHANGELOG_ENTRY_TYPE_COMPONENT = "clentry_component";

        /// <summary>
        /// String used to denote the changelog entry type when it is the change set node
        /// </summary>
        public const string CHANGELOG_ENTRY_TYPE_CHANGESET = "clentry_changeset";

        /// <summary>
        /// String used to denote the changelog entry type when it is the baseline entry node
        /// </summary>
        public const string CHANGELOG_ENTRY_TYPE_BASELINE = "clentry_baseline";

        /// <summary>
        /// String used to denote the changelog entry type when it is the versionable item node
        /// </summary>
        public const string CHANGELOG_ENTRY_TYPE_VERSIONABLE = "clentry_versionable";

        /// <summary>
        /// String used to denote the changelog entry type when it is the work item entry node
        /// </summary>
        public const string CHANGELOG_ENTRY_TYPE_WORKITEM = "clentry_workitem";

        /// <summary>
        /// String to denote a direction of incoming in a per component or direction node of the changelog
        /// </summary>
        public const string FLOW_DIRECTION_INCOMING = "incoming";

        /// <summary>
        /// String to denote a direction of outgoing in a per component or direction node of the changelog
        /// </summary>
        public const string FLOW_DIRECTION_OUTGOING = "outgoing";

        /// <summary>
        /// String to denote a direction of both (outgoing/incoming) in a per component or direction node of the changelog
        /// </summary>
        public const string FLOW_DIRECTION_BOTH = "incoming/outgoing";

        /// <summary>
        /// String used to denote the no reefresh pre-operation
        /// </summary>
        public const string PREOP_REFRESH_NONE = "none";

        /// <summary>
        /// String used to denote the complete refresh pre-operation
        /// </summary>
        public const string PREOP_REFRESH_COMPLETE = "complete";

        /// <summary>
        /// String used to denote the file versionable item type
        /// </summary>
        public const string FILE_VERSIONABLE_ITEM_TYPE = "file";

        /// <summary>
        /// String used to denote the folder versionable item type
        /// </summary>
        public const string FOLDER_VERSIONABLE_ITEM_TYPE = "folder";

        /// <summary>
        /// String used to denote the symbolic link versionable item type
        /// </summary>
        public const string SYMBOLIC_LINK_VERSIONABLE_ITEM_TYPE = "symbolic_link";

        /// <summary>
        /// String used to denote the changeset item type
        /// </summary>
        public const string CHANGE_SET_SOURCE_TYPE = "changeset";

// NOTE this is needed because the link type id is defined in another plugin prioritized after this plugin.
        public const string CHANGESET_OSLC_CM_CHANGEREQUEST_LINKTYPE_ID = "";

        /// <summary>
        /// String used to denote the import projects option for the projectSharingMode in the shareCfa REST API
        /// </summary>
        public const string IMPORT_PROJECTS = "import_projects";

        /// <summary>
        /// String used to denote thecreate projects option for the projectSharingMode in the shareCfa REST API
        /// </summary>
        public const string CREATE_PROJECTS_FOR_NEW_SHARE_ROOTS = "create_projects";

        /// <summary>
        /// FilesystemNode LinkType constant. Links to files
        /// </summary>
        public const string FILE_LINK_TYPE      = "file";

        /// <summary>
        /// FilesystemNode LinkType constant. Links to directories
        /// </summary>
        public const string DIRECTORY_LINK_TYPE = "directory";

        /// <summary>
        /// String used to make current change set as a pending change set.
        /// </summary>
        public const string MAKE_CURRENT_PENDING = "make_pending";

        /// <summary>
        /// String used to discard current change set.
        /// </summary>
        public const string DISCARD_CURRENT = "discard_current";

        /// <summary>
        /// String used to discard both current and incoming change sets.
        /// </summary>
        public const string DISCARD_ALL = "discard_all";

        /// <summary>
        /// String used to create the current change set as a patch.
        /// </summary>
        public const string CREATE_CURRENT_PATCH = "create_current_patch";

        /// <summary>
        /// String used to create the current change set as a patch and automatically resolve the other component's patch against it.
        /// </summary>
        public const string CREATE_CURRENT_PATCH_AND_AUTO_RESOLVE = "create_current_patch_with_auto";

        /// <summary>
        /// String used to initiate the automatic merge of the current incoming and create a patch.
        /// </summary>
        public const string INITIATE_AUTO_PATCH = "initiate_auto_patch";

        /// <summary>
        /// String used to resolve within the context of autoresolve or undo
        /// </summary>
        public const string MARK_AS_RESOLVED = "mark_as_resolved";

        /// <summary>
        /// String used to resolve within the context of autoresolve or undo
        /// </summary>
        public const string MARK_AS_UNRESOLVED = "mark_as_unresolved";

        /// <summary>
        /// String used to resolve within the context of autoresolve or undo
        /// </summary>
        public const string AUTO_RESOLVE = "autoresolve";

        /// <summary>
        /// String used to resolve within the context of autoresolve or undo
        /// </summary>
        public const string RESOLVED_WITH_PROPOSED = "resolve_with_proposed";

        /// <summary>
        /// String used to resolve within the context of autoresolve or undo
        /// </summary>
        public const string UNDO = "undo";


        /// <summary>
        /// String used to resolve within the context of autoresolve or undo
        /// </summary>
        public const string REPARENT = "reparent";

        /// <summary>
        /// Indicates public read-scope (i.e. unrestricted access)
        /// </summary>
        public static string READSCOPE_PUBLIC;

        /// <summary>
        /// Indicates contributor deferring read-scope (i.e. restricted but allowing contributor access via contributor ids if not authorized otherwise)
        /// </summary>
        public static string READSCOPE_CONTRIBUTOR_DEFERRING;

        /// <summary>
        /// Indicates private read-scope (i.e. restricted read access to only a small set of users based on roles, acl entries, or explicit specification of user ids)
        /// </summary>
        public static string READSCOPE_PRIVATE;

        /// <summary>
        /// Indicates access control is based on the process area
        /// </summary>
        public static string READSCOPE_PROCESS_AREA;

        /// <summary>
        /// Indicates access control is based on the team area
        /// </summary>
        public static string READSCOPE_TEAM_AREA_PRIVATE;

        /// <summary>
        /// Indicates access control is based on the access group
        /// </summary>
        public static string READSCOPE_ACCESS_GROUP;

        /// <summary>
        /// Indicates access control is based on unknown resource context
        /// </summary>
        public static string READSCOPE_UNKNOWN;
        
		/// <summary>
		/// These are the values for NewChangeSetInSyncViewEvent.state. They are matched as exact
		/// strings, so changing any spelling changes the value sent.
		/// </summary>
		public static string  NewChangeSetInSyncViewState_ACTIVATED			   =	"activated";
        public static string  NewChangeSetInSyncViewState_RUNNING              =	"running";
		public static string  NewChangeSetInSyncViewState_DEACTIVATED		   =	"deactived";
                  
    }
}
