namespace com.ibm.team.filesystem.changesummary.resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ChangeSummaryViewResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ChangeSummaryViewResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("com.ibm.team.filesystem.changesummary.resources.ChangeSummaryViewResources", typeof(ChangeSummaryViewResources).Assembly);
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
        ///   Looks up a localized string similar to Change Summary.
        /// </summary>
        public static string Caption {
            get {
                return ResourceManager.GetString("Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The change sets change too many items to show them all..
        /// </summary>
        public static string ChangeSummaryView_PagingMessage {
            get {
                return ResourceManager.GetString("ChangeSummaryView_PagingMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to to open them in the Change Explorer..
        /// </summary>
        public static string ChangeSummaryView_PagingMessage_Part2 {
            get {
                return ResourceManager.GetString("ChangeSummaryView_PagingMessage_Part2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click here.
        /// </summary>
        public static string ClickHere_Text {
            get {
                return ResourceManager.GetString("ClickHere_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Computing the change summary....
        /// </summary>
        public static string ComputingChangeSummary {
            get {
                return ResourceManager.GetString("ComputingChangeSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select one or more change sets and choose Show Change Summary to see the files they change..
        /// </summary>
        public static string DefaultMessageText {
            get {
                return ResourceManager.GetString("DefaultMessageText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do not show this message again.
        /// </summary>
        public static string DoNotAskAgain {
            get {
                return ResourceManager.GetString("DoNotAskAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The changes of the change sets could not be fetched..
        /// </summary>
        public static string ErrorFetchingConsolidatedChangesReport {
            get {
                return ResourceManager.GetString("ErrorFetchingConsolidatedChangesReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The compare editor could not be opened..
        /// </summary>
        public static string ErrorOpeningCompareEditor {
            get {
                return ResourceManager.GetString("ErrorOpeningCompareEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand Children.
        /// </summary>
        public static string ExpandChildren {
            get {
                return ResourceManager.GetString("ExpandChildren", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching the authors of the changes....
        /// </summary>
        public static string FetchingContributorInformation {
            get {
                return ResourceManager.GetString("FetchingContributorInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} components of the change sets cannot be read by you..
        /// </summary>
        public static string InaccessibleComponentsToasterMessage_Multiple {
            get {
                return ResourceManager.GetString("InaccessibleComponentsToasterMessage_Multiple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1 component of the change sets cannot be read by you..
        /// </summary>
        public static string InaccessibleComponentsToasterMessage_Single {
            get {
                return ResourceManager.GetString("InaccessibleComponentsToasterMessage_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} changed files cannot be read by you..
        /// </summary>
        public static string InaccessibleFilesToasterMessage_Multiple {
            get {
                return ResourceManager.GetString("InaccessibleFilesToasterMessage_Multiple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1 changed file cannot be read by you..
        /// </summary>
        public static string InaccessibleFilesToasterMessage_Single {
            get {
                return ResourceManager.GetString("InaccessibleFilesToasterMessage_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected item has changes that are not in the selected change sets..
        /// </summary>
        public static string IncompleteAggregateDialog {
            get {
                return ResourceManager.GetString("IncompleteAggregateDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incomplete Changes.
        /// </summary>
        public static string IncompleteAggregateDialog_Title {
            get {
                return ResourceManager.GetString("IncompleteAggregateDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Look at the details pane to compare each change of the item on its own..
        /// </summary>
        public static string IncompleteAggregateDialog_UserAction {
            get {
                return ResourceManager.GetString("IncompleteAggregateDialog_UserAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected change sets do not hold every change between the first and the last state of the item, so the item cannot be compared as one change..
        /// </summary>
        public static string IncompleteAggregateDialog_UserExplanation {
            get {
                return ResourceManager.GetString("IncompleteAggregateDialog_UserExplanation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in Compare Editor.
        /// </summary>
        public static string OpenInCompareEditor {
            get {
                return ResourceManager.GetString("OpenInCompareEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in Compare Editor.
        /// </summary>
        public static string OpenInCompareEditor_Title {
            get {
                return ResourceManager.GetString("OpenInCompareEditor_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Change Summary.
        /// </summary>
        public static string ShowChangeSummary {
            get {
                return ResourceManager.GetString("ShowChangeSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;unknown folder {0}&gt;.
        /// </summary>
        public static string UnresolvedParent {
            get {
                return ResourceManager.GetString("UnresolvedParent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to to choose another workspace..
        /// </summary>
        public static string UnresolvedPaths_DifferentLocationMessage {
            get {
                return ResourceManager.GetString("UnresolvedPaths_DifferentLocationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The paths of some folders are not known in the current workspace..
        /// </summary>
        public static string UnresolvedPaths_Message {
            get {
                return ResourceManager.GetString("UnresolvedPaths_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing 1 change set.
        /// </summary>
        public static string ViewStatus_ShowingChangeSet {
            get {
                return ResourceManager.GetString("ViewStatus_ShowingChangeSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing 1 change set in {0}.
        /// </summary>
        public static string ViewStatus_ShowingChangeSetWithContext {
            get {
                return ResourceManager.GetString("ViewStatus_ShowingChangeSetWithContext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing {0} change sets.
        /// </summary>
        public static string ViewStatus_ShowingChangeSets {
            get {
                return ResourceManager.GetString("ViewStatus_ShowingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing {0} change sets in {1}.
        /// </summary>
        public static string ViewStatus_ShowingChangeSetsWithContext {
            get {
                return ResourceManager.GetString("ViewStatus_ShowingChangeSetsWithContext", resourceCulture);
            }
        }
    }
}
