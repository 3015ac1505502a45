namespace com.ibm.team.filesystem.changeset.resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ChangeSetExplorerResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ChangeSetExplorerResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("com.ibm.team.filesystem.changeset.resources.ChangeSetExplorerResources", typeof(ChangeSetExplorerResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Associate Work Item.
        /// </summary>
        public static string AssociateWorkItem {
            get {
                return ResourceManager.GetString("AssociateWorkItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Access Control....
        /// </summary>
        public static string ChangeAccessControlMenu {
            get {
                return ResourceManager.GetString("ChangeAccessControlMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} - {1} change set(s).
        /// </summary>
        public static string ChangeSetCount {
            get {
                return ResourceManager.GetString("ChangeSetCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Sets.
        /// </summary>
        public static string ChangeSets {
            get {
                return ResourceManager.GetString("ChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collapse.
        /// </summary>
        public static string Collapse {
            get {
                return ResourceManager.GetString("Collapse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compare Editor.
        /// </summary>
        public static string CompareEditor {
            get {
                return ResourceManager.GetString("CompareEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The work item could not be associated with the change set..
        /// </summary>
        public static string ErrorAssociateWorkItem {
            get {
                return ResourceManager.GetString("ErrorAssociateWorkItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The operation on the selected items failed..
        /// </summary>
        public static string ErrorFilesOperation {
            get {
                return ResourceManager.GetString("ErrorFilesOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The change sets could not be opened..
        /// </summary>
        public static string ErrorOpenChangesets {
            get {
                return ResourceManager.GetString("ErrorOpenChangesets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The work item could not be removed from the change set..
        /// </summary>
        public static string ErrorRemoveWorkItem {
            get {
                return ResourceManager.GetString("ErrorRemoveWorkItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand.
        /// </summary>
        public static string Expand {
            get {
                return ResourceManager.GetString("Expand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand Children.
        /// </summary>
        public static string ExpandChildrenMenu {
            get {
                return ResourceManager.GetString("ExpandChildrenMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching change sets....
        /// </summary>
        public static string FetchingChangeSets {
            get {
                return ResourceManager.GetString("FetchingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file was deleted..
        /// </summary>
        public static string FileDeleted {
            get {
                return ResourceManager.GetString("FileDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The local file could not be found..
        /// </summary>
        public static string LocalFileNotFound {
            get {
                return ResourceManager.GetString("LocalFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;No comment&gt;.
        /// </summary>
        public static string NoComment {
            get {
                return ResourceManager.GetString("NoComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The change set has no work items..
        /// </summary>
        public static string NoWorkitems {
            get {
                return ResourceManager.GetString("NoWorkitems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in Compare Editor.
        /// </summary>
        public static string OpenInCompareEditorMenu {
            get {
                return ResourceManager.GetString("OpenInCompareEditorMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opening the compare editor....
        /// </summary>
        public static string OpeningCompareEditor {
            get {
                return ResourceManager.GetString("OpeningCompareEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending....
        /// </summary>
        public static string Pending {
            get {
                return ResourceManager.GetString("Pending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was a problem displaying the change sets..
        /// </summary>
        public static string ProblemDisplayingChangeSets {
            get {
                return ResourceManager.GetString("ProblemDisplayingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was a problem displaying the structural changes..
        /// </summary>
        public static string ProblemDisplayingStructuralChanges {
            get {
                return ResourceManager.GetString("ProblemDisplayingStructuralChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was a problem refreshing the change sets..
        /// </summary>
        public static string ProblemRefreshChangeSets {
            get {
                return ResourceManager.GetString("ProblemRefreshChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} - {1} related change set(s).
        /// </summary>
        public static string RelatedChangeSetCount {
            get {
                return ResourceManager.GetString("RelatedChangeSetCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Work Item.
        /// </summary>
        public static string RemoveWorkItem {
            get {
                return ResourceManager.GetString("RemoveWorkItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Work Items.
        /// </summary>
        public static string RemoveWorkItems {
            get {
                return ResourceManager.GetString("RemoveWorkItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the work items to remove:.
        /// </summary>
        public static string SelectWorkitems {
            get {
                return ResourceManager.GetString("SelectWorkitems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Related Change Sets.
        /// </summary>
        public static string ShowChangeSetChanges {
            get {
                return ResourceManager.GetString("ShowChangeSetChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Change Set.
        /// </summary>
        public static string ShowChangeset {
            get {
                return ResourceManager.GetString("ShowChangeset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Structural Changes.
        /// </summary>
        public static string StructuralChanges {
            get {
                return ResourceManager.GetString("StructuralChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Explorer.
        /// </summary>
        public static string ToolWindowTitle {
            get {
                return ResourceManager.GetString("ToolWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Work Items.
        /// </summary>
        public static string WorkItemsChangeSet_Menu {
            get {
                return ResourceManager.GetString("WorkItemsChangeSet_Menu", resourceCulture);
            }
        }
    }
}
