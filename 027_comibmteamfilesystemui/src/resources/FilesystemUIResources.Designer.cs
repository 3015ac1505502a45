namespace com.ibm.team.filesystem.ui.resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class FilesystemUIResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FilesystemUIResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("com.ibm.team.filesystem.ui.resources.FilesystemUIResources", typeof(FilesystemUIResources).Assembly);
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
        ///   Looks up a localized string similar to Accept changes.
        /// </summary>
        public static string AcceptChanges {
            get {
                return ResourceManager.GetString("AcceptChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept failed active change sets.
        /// </summary>
        public static string AcceptFailedActiveChangeSets {
            get {
                return ResourceManager.GetString("AcceptFailedActiveChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept failed active change sets overlap.
        /// </summary>
        public static string AcceptFailedActiveChangeSetsOverlap {
            get {
                return ResourceManager.GetString("AcceptFailedActiveChangeSetsOverlap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept failed change sets already in history.
        /// </summary>
        public static string AcceptFailedChangeSetsAlreadyInHistory {
            get {
                return ResourceManager.GetString("AcceptFailedChangeSetsAlreadyInHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept warning check in.
        /// </summary>
        public static string AcceptWarningCheckIn {
            get {
                return ResourceManager.GetString("AcceptWarningCheckIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept warning component addition.
        /// </summary>
        public static string AcceptWarningComponentAddition {
            get {
                return ResourceManager.GetString("AcceptWarningComponentAddition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept warning component deletion.
        /// </summary>
        public static string AcceptWarningComponentDeletion {
            get {
                return ResourceManager.GetString("AcceptWarningComponentDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept warning component replacement.
        /// </summary>
        public static string AcceptWarningComponentReplacement {
            get {
                return ResourceManager.GetString("AcceptWarningComponentReplacement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept.
        /// </summary>
        public static string Accept_Menu {
            get {
                return ResourceManager.GetString("Accept_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accepting changes as patches.
        /// </summary>
        public static string AcceptingChangesAsPatches_Progress {
            get {
                return ResourceManager.GetString("AcceptingChangesAsPatches_Progress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add to ignore.
        /// </summary>
        public static string AddToIgnore_Menu {
            get {
                return ResourceManager.GetString("AddToIgnore_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analysing flow targets.
        /// </summary>
        public static string AnalysingFlowTargets {
            get {
                return ResourceManager.GetString("AnalysingFlowTargets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analysing project: {0}.
        /// </summary>
        public static string AnalysingProjectMsg {
            get {
                return ResourceManager.GetString("AnalysingProjectMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analysis error.
        /// </summary>
        public static string AnalysisErrorMsg {
            get {
                return ResourceManager.GetString("AnalysisErrorMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analysis error msg generic header.
        /// </summary>
        public static string AnalysisErrorMsgGenericHeader {
            get {
                return ResourceManager.GetString("AnalysisErrorMsgGenericHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analysis tool not found: {0}, {1}, {2}.
        /// </summary>
        public static string AnalysisToolNotFoundMsg {
            get {
                return ResourceManager.GetString("AnalysisToolNotFoundMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any.
        /// </summary>
        public static string Any {
            get {
                return ResourceManager.GetString("Any", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any component.
        /// </summary>
        public static string AnyComponent {
            get {
                return ResourceManager.GetString("AnyComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any location.
        /// </summary>
        public static string AnyLocation {
            get {
                return ResourceManager.GetString("AnyLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Applying patch.
        /// </summary>
        public static string ApplyingPatch {
            get {
                return ResourceManager.GetString("ApplyingPatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assign comment.
        /// </summary>
        public static string AssignComment {
            get {
                return ResourceManager.GetString("AssignComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Associate change request.
        /// </summary>
        public static string AssociateChangeRequest {
            get {
                return ResourceManager.GetString("AssociateChangeRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Associate change request.
        /// </summary>
        public static string AssociateChangeRequest_Menu {
            get {
                return ResourceManager.GetString("AssociateChangeRequest_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Associate work item.
        /// </summary>
        public static string AssociateWorkItem_Menu {
            get {
                return ResourceManager.GetString("AssociateWorkItem_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Associate work items.
        /// </summary>
        public static string AssociateWorkItems {
            get {
                return ResourceManager.GetString("AssociateWorkItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto resolve.
        /// </summary>
        public static string AutoResolve {
            get {
                return ResourceManager.GetString("AutoResolve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto resolve command.
        /// </summary>
        public static string AutoResolveCommand {
            get {
                return ResourceManager.GetString("AutoResolveCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto resolve default merger.
        /// </summary>
        public static string AutoResolveDefaultMerger {
            get {
                return ResourceManager.GetString("AutoResolveDefaultMerger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto resolve requires other resolved.
        /// </summary>
        public static string AutoResolveRequiresOtherResolved {
            get {
                return ResourceManager.GetString("AutoResolveRequiresOtherResolved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto resolved none.
        /// </summary>
        public static string AutoResolvedNone {
            get {
                return ResourceManager.GetString("AutoResolvedNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Baseline.
        /// </summary>
        public static string Baseline {
            get {
                return ResourceManager.GetString("Baseline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Baseline command.
        /// </summary>
        public static string BaselineCommand {
            get {
                return ResourceManager.GetString("BaselineCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Baseline display name: {0}, {1}.
        /// </summary>
        public static string BaselineDisplayName {
            get {
                return ResourceManager.GetString("BaselineDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Baseline list dialog display name: {0}, {1}, {2}.
        /// </summary>
        public static string BaselineListDialogDisplayName {
            get {
                return ResourceManager.GetString("BaselineListDialogDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Baseline.
        /// </summary>
        public static string Baseline_Menu {
            get {
                return ResourceManager.GetString("Baseline_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Browse.
        /// </summary>
        public static string Browse {
            get {
                return ResourceManager.GetString("Browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change flow target.
        /// </summary>
        public static string ChangeFlowTarget {
            get {
                return ResourceManager.GetString("ChangeFlowTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change flow target command.
        /// </summary>
        public static string ChangeFlowTargetCommand {
            get {
                return ResourceManager.GetString("ChangeFlowTargetCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change set command.
        /// </summary>
        public static string ChangeSetCommand {
            get {
                return ResourceManager.GetString("ChangeSetCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change set display name: {0}, {1}.
        /// </summary>
        public static string ChangeSetDisplayName {
            get {
                return ResourceManager.GetString("ChangeSetDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change set display name with hidden changes: {0}, {1}.
        /// </summary>
        public static string ChangeSetDisplayNameWithHiddenChanges {
            get {
                return ResourceManager.GetString("ChangeSetDisplayNameWithHiddenChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change sets.
        /// </summary>
        public static string ChangeSets {
            get {
                return ResourceManager.GetString("ChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check in all command.
        /// </summary>
        public static string CheckInAllCommand {
            get {
                return ResourceManager.GetString("CheckInAllCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check in and associate work item failed.
        /// </summary>
        public static string CheckInAndAssociateWorkItemFailed {
            get {
                return ResourceManager.GetString("CheckInAndAssociateWorkItemFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check in and associate work item title.
        /// </summary>
        public static string CheckInAndAssociateWorkItemTitle {
            get {
                return ResourceManager.GetString("CheckInAndAssociateWorkItemTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check in and associate work item.
        /// </summary>
        public static string CheckInAndAssociateWorkItem_Menu {
            get {
                return ResourceManager.GetString("CheckInAndAssociateWorkItem_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check in changes.
        /// </summary>
        public static string CheckInChanges {
            get {
                return ResourceManager.GetString("CheckInChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check in command.
        /// </summary>
        public static string CheckInCommand {
            get {
                return ResourceManager.GetString("CheckInCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clean projects error.
        /// </summary>
        public static string CleanProjectsErrorMsg {
            get {
                return ResourceManager.GetString("CleanProjectsErrorMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clean projects.
        /// </summary>
        public static string CleanProjectsMsg {
            get {
                return ResourceManager.GetString("CleanProjectsMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear button.
        /// </summary>
        public static string ClearButton {
            get {
                return ResourceManager.GetString("ClearButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Code analysis: {0}.
        /// </summary>
        public static string CodeAnalysisMsg {
            get {
                return ResourceManager.GetString("CodeAnalysisMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collapse children failed.
        /// </summary>
        public static string CollapseChildrenFailed {
            get {
                return ResourceManager.GetString("CollapseChildrenFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collapse children title.
        /// </summary>
        public static string CollapseChildrenTitle {
            get {
                return ResourceManager.GetString("CollapseChildrenTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compare editor operation on non file input.
        /// </summary>
        public static string CompareEditorOperation_OnNonFileInput {
            get {
                return ResourceManager.GetString("CompareEditorOperation_OnNonFileInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete change sets.
        /// </summary>
        public static string CompleteChangeSets {
            get {
                return ResourceManager.GetString("CompleteChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete command.
        /// </summary>
        public static string CompleteCommand {
            get {
                return ResourceManager.GetString("CompleteCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component addtion deletion.
        /// </summary>
        public static string ComponentAddtionDeletion {
            get {
                return ResourceManager.GetString("ComponentAddtionDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component flow target.
        /// </summary>
        public static string ComponentFlowTarget {
            get {
                return ResourceManager.GetString("ComponentFlowTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component from another workspace stream.
        /// </summary>
        public static string ComponentFromAnotherWorkspaceStream_Menu {
            get {
                return ResourceManager.GetString("ComponentFromAnotherWorkspaceStream_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component list.
        /// </summary>
        public static string ComponentList_AP_completionlist {
            get {
                return ResourceManager.GetString("ComponentList_AP_completionlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component list description.
        /// </summary>
        public static string ComponentList_description {
            get {
                return ResourceManager.GetString("ComponentList_description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component list name column.
        /// </summary>
        public static string ComponentList_nameColumn {
            get {
                return ResourceManager.GetString("ComponentList_nameColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component list title.
        /// </summary>
        public static string ComponentList_title {
            get {
                return ResourceManager.GetString("ComponentList_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component replacement.
        /// </summary>
        public static string ComponentReplacement {
            get {
                return ResourceManager.GetString("ComponentReplacement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Computing pending changes.
        /// </summary>
        public static string ComputingPendingChanges {
            get {
                return ResourceManager.GetString("ComputingPendingChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm check in changes.
        /// </summary>
        public static string ConfirmCheckInChanges {
            get {
                return ResourceManager.GetString("ConfirmCheckInChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm code analysis error.
        /// </summary>
        public static string ConfirmCodeAnalysisErrorMsg {
            get {
                return ResourceManager.GetString("ConfirmCodeAnalysisErrorMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm content accept.
        /// </summary>
        public static string ConfirmContentAccept {
            get {
                return ResourceManager.GetString("ConfirmContentAccept", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm overwrite.
        /// </summary>
        public static string ConfirmOverwrite {
            get {
                return ResourceManager.GetString("ConfirmOverwrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflict decorator: {0}, {1}.
        /// </summary>
        public static string ConflictDecorator {
            get {
                return ResourceManager.GetString("ConflictDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move decorator: {0}.
        /// </summary>
        public static string ConflictedResourceMoveDecorator {
            get {
                return ResourceManager.GetString("ConflictedResourceMoveDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 1.
        /// </summary>
        public static string ConflictedResourceMove_Message_1 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 10.
        /// </summary>
        public static string ConflictedResourceMove_Message_10 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 11.
        /// </summary>
        public static string ConflictedResourceMove_Message_11 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 2.
        /// </summary>
        public static string ConflictedResourceMove_Message_2 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 3.
        /// </summary>
        public static string ConflictedResourceMove_Message_3 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 4.
        /// </summary>
        public static string ConflictedResourceMove_Message_4 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 5.
        /// </summary>
        public static string ConflictedResourceMove_Message_5 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 6.
        /// </summary>
        public static string ConflictedResourceMove_Message_6 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 7.
        /// </summary>
        public static string ConflictedResourceMove_Message_7 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 8.
        /// </summary>
        public static string ConflictedResourceMove_Message_8 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move message 9.
        /// </summary>
        public static string ConflictedResourceMove_Message_9 {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_Message_9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move rename message.
        /// </summary>
        public static string ConflictedResourceMove_RenameMessage {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_RenameMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conflicted resource move rename title.
        /// </summary>
        public static string ConflictedResourceMove_RenameTitle {
            get {
                return ResourceManager.GetString("ConflictedResourceMove_RenameTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No workspace of the sandbox loads the component {0}..
        /// </summary>
        public static string ContentAcceptNoWorkspace {
            get {
                return ResourceManager.GetString("ContentAcceptNoWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Content accept as patch confirmation message.
        /// </summary>
        public static string ContentAcceptAsPatchConfirmationMessage {
            get {
                return ResourceManager.GetString("ContentAcceptAsPatchConfirmationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Content accept as patch operation patch added dont prompt.
        /// </summary>
        public static string ContentAcceptAsPatchOperation_patch_added_dont_prompt {
            get {
                return ResourceManager.GetString("ContentAcceptAsPatchOperation_patch_added_dont_prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy URL.
        /// </summary>
        public static string CopyUrl_Menu {
            get {
                return ResourceManager.GetString("CopyUrl_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Created after.
        /// </summary>
        public static string CreatedAfter {
            get {
                return ResourceManager.GetString("CreatedAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Created before.
        /// </summary>
        public static string CreatedBefore {
            get {
                return ResourceManager.GetString("CreatedBefore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current user.
        /// </summary>
        public static string CurrentUser {
            get {
                return ResourceManager.GetString("CurrentUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current work activate confirm message.
        /// </summary>
        public static string CurrentWorkActivateConfirmMessage {
            get {
                return ResourceManager.GetString("CurrentWorkActivateConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current work activate confirm title.
        /// </summary>
        public static string CurrentWorkActivateConfirmTitle {
            get {
                return ResourceManager.GetString("CurrentWorkActivateConfirmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current work deliver confirm message.
        /// </summary>
        public static string CurrentWorkDeliverConfirmMessage {
            get {
                return ResourceManager.GetString("CurrentWorkDeliverConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current work deliver confirm title.
        /// </summary>
        public static string CurrentWorkDeliverConfirmTitle {
            get {
                return ResourceManager.GetString("CurrentWorkDeliverConfirmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current work suspend confirm message.
        /// </summary>
        public static string CurrentWorkSuspendConfirmMessage {
            get {
                return ResourceManager.GetString("CurrentWorkSuspendConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current work suspend confirm title.
        /// </summary>
        public static string CurrentWorkSuspendConfirmTitle {
            get {
                return ResourceManager.GetString("CurrentWorkSuspendConfirmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver and resolve work item failed.
        /// </summary>
        public static string DeliverAndResolveWorkItemFailed {
            get {
                return ResourceManager.GetString("DeliverAndResolveWorkItemFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver and resolve work item title.
        /// </summary>
        public static string DeliverAndResolveWorkItemTitle {
            get {
                return ResourceManager.GetString("DeliverAndResolveWorkItemTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver and resolve work item.
        /// </summary>
        public static string DeliverAndResolveWorkItem_Menu {
            get {
                return ResourceManager.GetString("DeliverAndResolveWorkItem_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver changes.
        /// </summary>
        public static string DeliverChanges {
            get {
                return ResourceManager.GetString("DeliverChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver command.
        /// </summary>
        public static string DeliverCommand {
            get {
                return ResourceManager.GetString("DeliverCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver.
        /// </summary>
        public static string DeliverMsg {
            get {
                return ResourceManager.GetString("DeliverMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver non default flow target.
        /// </summary>
        public static string DeliverNonDefaultFlowTarget {
            get {
                return ResourceManager.GetString("DeliverNonDefaultFlowTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver warning build errors.
        /// </summary>
        public static string DeliverWarningBuildErrors {
            get {
                return ResourceManager.GetString("DeliverWarningBuildErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver warning check in.
        /// </summary>
        public static string DeliverWarningCheckIn {
            get {
                return ResourceManager.GetString("DeliverWarningCheckIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver warning component addition deletion.
        /// </summary>
        public static string DeliverWarningComponentAdditionDeletion {
            get {
                return ResourceManager.GetString("DeliverWarningComponentAdditionDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deliver warning no comment.
        /// </summary>
        public static string DeliverWarningNoComment {
            get {
                return ResourceManager.GetString("DeliverWarningNoComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard change sets.
        /// </summary>
        public static string DiscardChangeSets {
            get {
                return ResourceManager.GetString("DiscardChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard warning.
        /// </summary>
        public static string DiscardWarning {
            get {
                return ResourceManager.GetString("DiscardWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard warning check in.
        /// </summary>
        public static string DiscardWarningCheckIn {
            get {
                return ResourceManager.GetString("DiscardWarningCheckIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard warning multiple.
        /// </summary>
        public static string DiscardWarningMultiple {
            get {
                return ResourceManager.GetString("DiscardWarningMultiple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard warning single.
        /// </summary>
        public static string DiscardWarningSingle {
            get {
                return ResourceManager.GetString("DiscardWarningSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard.
        /// </summary>
        public static string Discard_Menu {
            get {
                return ResourceManager.GetString("Discard_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit comment failed.
        /// </summary>
        public static string EditCommentFailed {
            get {
                return ResourceManager.GetString("EditCommentFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit comment in place.
        /// </summary>
        public static string EditCommentInPlace_Menu {
            get {
                return ResourceManager.GetString("EditCommentInPlace_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit comment message.
        /// </summary>
        public static string EditCommentMessage {
            get {
                return ResourceManager.GetString("EditCommentMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit comment title.
        /// </summary>
        public static string EditCommentTitle {
            get {
                return ResourceManager.GetString("EditCommentTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit comment.
        /// </summary>
        public static string EditComment_Menu {
            get {
                return ResourceManager.GetString("EditComment_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter comment.
        /// </summary>
        public static string EnterComment {
            get {
                return ResourceManager.GetString("EnterComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter new baseline name.
        /// </summary>
        public static string EnterNewBaselineName {
            get {
                return ResourceManager.GetString("EnterNewBaselineName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error analysis message.
        /// </summary>
        public static string ErrorAnalysisMessage {
            get {
                return ResourceManager.GetString("ErrorAnalysisMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error associate change request.
        /// </summary>
        public static string ErrorAssociateChangeRequest {
            get {
                return ResourceManager.GetString("ErrorAssociateChangeRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error creating stream from snapshot.
        /// </summary>
        public static string ErrorCreatingStreamFromSnapshot {
            get {
                return ResourceManager.GetString("ErrorCreatingStreamFromSnapshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error creating worksapce from snapshot.
        /// </summary>
        public static string ErrorCreatingWorksapceFromSnapshot {
            get {
                return ResourceManager.GetString("ErrorCreatingWorksapceFromSnapshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error fetching change request link.
        /// </summary>
        public static string ErrorFetchingChangeRequestLink {
            get {
                return ResourceManager.GetString("ErrorFetchingChangeRequestLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error fetching snapshots.
        /// </summary>
        public static string ErrorFetchingSnapshots {
            get {
                return ResourceManager.GetString("ErrorFetchingSnapshots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error fetching streams.
        /// </summary>
        public static string ErrorFetchingStreams {
            get {
                return ResourceManager.GetString("ErrorFetchingStreams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error open change request.
        /// </summary>
        public static string ErrorOpenChangeRequest {
            get {
                return ResourceManager.GetString("ErrorOpenChangeRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error opening log file.
        /// </summary>
        public static string ErrorOpeningLogFile {
            get {
                return ResourceManager.GetString("ErrorOpeningLogFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand children command.
        /// </summary>
        public static string ExpandChildrenCommand {
            get {
                return ResourceManager.GetString("ExpandChildrenCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand children failed.
        /// </summary>
        public static string ExpandChildrenFailed {
            get {
                return ResourceManager.GetString("ExpandChildrenFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand children title.
        /// </summary>
        public static string ExpandChildrenTitle {
            get {
                return ResourceManager.GetString("ExpandChildrenTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expanding baseline.
        /// </summary>
        public static string ExpandingBaseline {
            get {
                return ResourceManager.GetString("ExpandingBaseline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed reading process conf: {0}, {1}.
        /// </summary>
        public static string FailedReadingProcessConfMsg {
            get {
                return ResourceManager.GetString("FailedReadingProcessConfMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed reading process configuration.
        /// </summary>
        public static string FailedReadingProcessConfiguration {
            get {
                return ResourceManager.GetString("FailedReadingProcessConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching baselines.
        /// </summary>
        public static string FetchingBaselines {
            get {
                return ResourceManager.GetString("FetchingBaselines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching baselines title.
        /// </summary>
        public static string FetchingBaselinesTitle {
            get {
                return ResourceManager.GetString("FetchingBaselinesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching change sets.
        /// </summary>
        public static string FetchingChangeSets {
            get {
                return ResourceManager.GetString("FetchingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching components.
        /// </summary>
        public static string FetchingComponents {
            get {
                return ResourceManager.GetString("FetchingComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching locks sets.
        /// </summary>
        public static string FetchingLocksSets {
            get {
                return ResourceManager.GetString("FetchingLocksSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching process information.
        /// </summary>
        public static string FetchingProcessInformation {
            get {
                return ResourceManager.GetString("FetchingProcessInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching repositories.
        /// </summary>
        public static string FetchingRepositories {
            get {
                return ResourceManager.GetString("FetchingRepositories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching repository workspaces.
        /// </summary>
        public static string FetchingRepositoryWorkspaces {
            get {
                return ResourceManager.GetString("FetchingRepositoryWorkspaces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching snapshots.
        /// </summary>
        public static string FetchingSnapshots {
            get {
                return ResourceManager.GetString("FetchingSnapshots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching snapshots title.
        /// </summary>
        public static string FetchingSnapshotsTitle {
            get {
                return ResourceManager.GetString("FetchingSnapshotsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetching user list.
        /// </summary>
        public static string FetchingUserList {
            get {
                return ResourceManager.GetString("FetchingUserList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find locks command.
        /// </summary>
        public static string FindLocksCommand {
            get {
                return ResourceManager.GetString("FindLocksCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find locks failed.
        /// </summary>
        public static string FindLocksFailed {
            get {
                return ResourceManager.GetString("FindLocksFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find locks title.
        /// </summary>
        public static string FindLocksTitle {
            get {
                return ResourceManager.GetString("FindLocksTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find locks no locks found.
        /// </summary>
        public static string FindLocks_NoLocksFound {
            get {
                return ResourceManager.GetString("FindLocks_NoLocksFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flow target.
        /// </summary>
        public static string FlowTarget {
            get {
                return ResourceManager.GetString("FlowTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fx cop analysis error msg header: {0}.
        /// </summary>
        public static string FxCopAnalysisErrorMsgHeader {
            get {
                return ResourceManager.GetString("FxCopAnalysisErrorMsgHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General failed message.
        /// </summary>
        public static string GeneralFailedMessage {
            get {
                return ResourceManager.GetString("GeneralFailedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General progress message.
        /// </summary>
        public static string GeneralProgressMessage {
            get {
                return ResourceManager.GetString("GeneralProgressMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore failed.
        /// </summary>
        public static string IgnoreFailed {
            get {
                return ResourceManager.GetString("IgnoreFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore progress.
        /// </summary>
        public static string IgnoreProgress {
            get {
                return ResourceManager.GetString("IgnoreProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore title.
        /// </summary>
        public static string IgnoreTitle {
            get {
                return ResourceManager.GetString("IgnoreTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore warning message.
        /// </summary>
        public static string IgnoreWarningMessage {
            get {
                return ResourceManager.GetString("IgnoreWarningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore warning title.
        /// </summary>
        public static string IgnoreWarningTitle {
            get {
                return ResourceManager.GetString("IgnoreWarningTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore.
        /// </summary>
        public static string Ignore_Menu {
            get {
                return ResourceManager.GetString("Ignore_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignored decorator.
        /// </summary>
        public static string IgnoredDecorator {
            get {
                return ResourceManager.GetString("IgnoredDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incoming.
        /// </summary>
        public static string Incoming {
            get {
                return ResourceManager.GetString("Incoming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last modified.
        /// </summary>
        public static string LastModified {
            get {
                return ResourceManager.GetString("LastModified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latest from flow target.
        /// </summary>
        public static string LatestFromFlowTarget_Menu {
            get {
                return ResourceManager.GetString("LatestFromFlowTarget_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load as command.
        /// </summary>
        public static string LoadAsCommand {
            get {
                return ResourceManager.GetString("LoadAsCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load as.
        /// </summary>
        public static string LoadAs_Menu {
            get {
                return ResourceManager.GetString("LoadAs_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load command.
        /// </summary>
        public static string LoadCommand {
            get {
                return ResourceManager.GetString("LoadCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load component as.
        /// </summary>
        public static string LoadComponentAs {
            get {
                return ResourceManager.GetString("LoadComponentAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load workspace.
        /// </summary>
        public static string LoadWorkspace {
            get {
                return ResourceManager.GetString("LoadWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load.
        /// </summary>
        public static string Load_Menu {
            get {
                return ResourceManager.GetString("Load_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location does not contain component.
        /// </summary>
        public static string LocationDoesNotContainComponent {
            get {
                return ResourceManager.GetString("LocationDoesNotContainComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lock resources failed.
        /// </summary>
        public static string LockResourcesFailed {
            get {
                return ResourceManager.GetString("LockResourcesFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lock resources title.
        /// </summary>
        public static string LockResourcesTitle {
            get {
                return ResourceManager.GetString("LockResourcesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lock resources.
        /// </summary>
        public static string LockResources_Menu {
            get {
                return ResourceManager.GetString("LockResources_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locked count decorator: {0}.
        /// </summary>
        public static string LockedCountDecorator {
            get {
                return ResourceManager.GetString("LockedCountDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locked counts decorator: {0}.
        /// </summary>
        public static string LockedCountsDecorator {
            get {
                return ResourceManager.GetString("LockedCountsDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locked by {0}.
        /// </summary>
        public static string LockedByDecorator {
            get {
                return ResourceManager.GetString("LockedByDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locks header.
        /// </summary>
        public static string LocksHeader {
            get {
                return ResourceManager.GetString("LocksHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locks held dialog release lock message.
        /// </summary>
        public static string LocksHeldDialog_ReleaseLockMessage {
            get {
                return ResourceManager.GetString("LocksHeldDialog_ReleaseLockMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locks to release label.
        /// </summary>
        public static string LocksToReleaseLabel {
            get {
                return ResourceManager.GetString("LocksToReleaseLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locks were held: {0}, {1}.
        /// </summary>
        public static string LocksWereHeld_Decorator {
            get {
                return ResourceManager.GetString("LocksWereHeld_Decorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logging into repositories.
        /// </summary>
        public static string LoggingIntoRepositories {
            get {
                return ResourceManager.GetString("LoggingIntoRepositories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logging into repository: {0}.
        /// </summary>
        public static string LoggingIntoRepository {
            get {
                return ResourceManager.GetString("LoggingIntoRepository", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max results.
        /// </summary>
        public static string MaxResults {
            get {
                return ResourceManager.GetString("MaxResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max results error.
        /// </summary>
        public static string MaxResultsErrorMsg {
            get {
                return ResourceManager.GetString("MaxResultsErrorMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge into workspace auto resolve.
        /// </summary>
        public static string MergeIntoWorkspaceAutoResolve {
            get {
                return ResourceManager.GetString("MergeIntoWorkspaceAutoResolve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge into workspace command.
        /// </summary>
        public static string MergeIntoWorkspaceCommand {
            get {
                return ResourceManager.GetString("MergeIntoWorkspaceCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge into workspace failed auto resolve.
        /// </summary>
        public static string MergeIntoWorkspaceFailedAutoResolve {
            get {
                return ResourceManager.GetString("MergeIntoWorkspaceFailedAutoResolve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge into workspace failed.
        /// </summary>
        public static string MergeIntoWorkspace_Failed {
            get {
                return ResourceManager.GetString("MergeIntoWorkspace_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge into workspace title.
        /// </summary>
        public static string MergeIntoWorkspace_Title {
            get {
                return ResourceManager.GetString("MergeIntoWorkspace_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge warning.
        /// </summary>
        public static string MergeWarning {
            get {
                return ResourceManager.GetString("MergeWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merged count decorator: {0}.
        /// </summary>
        public static string MergedCountDecorator {
            get {
                return ResourceManager.GetString("MergedCountDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merged decorator.
        /// </summary>
        public static string MergedDecorator {
            get {
                return ResourceManager.GetString("MergedDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing work item for deliver: {0}, {1}.
        /// </summary>
        public static string MissingWorkItemForDeliver {
            get {
                return ResourceManager.GetString("MissingWorkItemForDeliver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing work item for review: {0}, {1}.
        /// </summary>
        public static string MissingWorkItemForReview {
            get {
                return ResourceManager.GetString("MissingWorkItemForReview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modifies.
        /// </summary>
        public static string Modifies {
            get {
                return ResourceManager.GetString("Modifies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move command.
        /// </summary>
        public static string MoveCommand {
            get {
                return ResourceManager.GetString("MoveCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moved from resource: {0}.
        /// </summary>
        public static string MovedFrom_Resource {
            get {
                return ResourceManager.GetString("MovedFrom_Resource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NOT FOUND STREAM WORKSPACE.
        /// </summary>
        public static string NOT_FOUND_STREAM_WORKSPACE {
            get {
                return ResourceManager.GetString("NOT_FOUND_STREAM_WORKSPACE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New baseline.
        /// </summary>
        public static string NewBaseline {
            get {
                return ResourceManager.GetString("NewBaseline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New baseline name.
        /// </summary>
        public static string NewBaselineName {
            get {
                return ResourceManager.GetString("NewBaselineName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New baseline title.
        /// </summary>
        public static string NewBaselineTitle {
            get {
                return ResourceManager.GetString("NewBaselineTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New baseline warning check in.
        /// </summary>
        public static string NewBaselineWarningCheckIn {
            get {
                return ResourceManager.GetString("NewBaselineWarningCheckIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New baseline warning conflict.
        /// </summary>
        public static string NewBaselineWarningConflict {
            get {
                return ResourceManager.GetString("NewBaselineWarningConflict", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New baseline warning incoming.
        /// </summary>
        public static string NewBaselineWarningIncoming {
            get {
                return ResourceManager.GetString("NewBaselineWarningIncoming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New change set title.
        /// </summary>
        public static string NewChangeSetTitle {
            get {
                return ResourceManager.GetString("NewChangeSetTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New menu item.
        /// </summary>
        public static string NewMenuItem {
            get {
                return ResourceManager.GetString("NewMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New repository.
        /// </summary>
        public static string NewRepository {
            get {
                return ResourceManager.GetString("NewRepository", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New repository worksapce from sanpshot.
        /// </summary>
        public static string NewRepositoryWorksapceFromSanpshot {
            get {
                return ResourceManager.GetString("NewRepositoryWorksapceFromSanpshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New repository worksapce from sanpshot.
        /// </summary>
        public static string NewRepositoryWorksapceFromSanpshot_Menu {
            get {
                return ResourceManager.GetString("NewRepositoryWorksapceFromSanpshot_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New snapshot: {0}.
        /// </summary>
        public static string NewSnapshot {
            get {
                return ResourceManager.GetString("NewSnapshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New snapshot name.
        /// </summary>
        public static string NewSnapshotName {
            get {
                return ResourceManager.GetString("NewSnapshotName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New snapshot title.
        /// </summary>
        public static string NewSnapshotTitle {
            get {
                return ResourceManager.GetString("NewSnapshotTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New snapshot error name.
        /// </summary>
        public static string NewSnapshot_Error_Name {
            get {
                return ResourceManager.GetString("NewSnapshot_Error_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New snapshot error no component information.
        /// </summary>
        public static string NewSnapshot_Error_NoComponentInformation {
            get {
                return ResourceManager.GetString("NewSnapshot_Error_NoComponentInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New snapshot error no components.
        /// </summary>
        public static string NewSnapshot_Error_NoComponents {
            get {
                return ResourceManager.GetString("NewSnapshot_Error_NoComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New snapshot.
        /// </summary>
        public static string NewSnapshot_Menu {
            get {
                return ResourceManager.GetString("NewSnapshot_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New stream from snapshot.
        /// </summary>
        public static string NewStreamFromSnapshot {
            get {
                return ResourceManager.GetString("NewStreamFromSnapshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New stream from snapshot.
        /// </summary>
        public static string NewStreamFromSnapshot_Menu {
            get {
                return ResourceManager.GetString("NewStreamFromSnapshot_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No change request type.
        /// </summary>
        public static string NoChangeRequestType {
            get {
                return ResourceManager.GetString("NoChangeRequestType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No change requests.
        /// </summary>
        public static string NoChangeRequestsMsg {
            get {
                return ResourceManager.GetString("NoChangeRequestsMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No change sets.
        /// </summary>
        public static string NoChangeSets {
            get {
                return ResourceManager.GetString("NoChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No comment.
        /// </summary>
        public static string NoComment {
            get {
                return ResourceManager.GetString("NoComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No snapshots.
        /// </summary>
        public static string NoSnapshots {
            get {
                return ResourceManager.GetString("NoSnapshots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No work items in change sets.
        /// </summary>
        public static string NoWorkItemsInChangeSets {
            get {
                return ResourceManager.GetString("NoWorkItemsInChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not implemented.
        /// </summary>
        public static string NotImplemented {
            get {
                return ResourceManager.GetString("NotImplemented", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Offline decorator: {0}.
        /// </summary>
        public static string OfflineDecorator {
            get {
                return ResourceManager.GetString("OfflineDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open change requests.
        /// </summary>
        public static string OpenChangeRequests {
            get {
                return ResourceManager.GetString("OpenChangeRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open change requests.
        /// </summary>
        public static string OpenChangeRequests_Menu {
            get {
                return ResourceManager.GetString("OpenChangeRequests_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open compare editor.
        /// </summary>
        public static string OpenCompareEditor {
            get {
                return ResourceManager.GetString("OpenCompareEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open error list view tool tip.
        /// </summary>
        public static string OpenErrorListViewToolTip {
            get {
                return ResourceManager.GetString("OpenErrorListViewToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open file title.
        /// </summary>
        public static string OpenFileTitle {
            get {
                return ResourceManager.GetString("OpenFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in compare editor command.
        /// </summary>
        public static string OpenInCompareEditorCommand {
            get {
                return ResourceManager.GetString("OpenInCompareEditorCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in compare editor failed.
        /// </summary>
        public static string OpenInCompareEditor_Failed {
            get {
                return ResourceManager.GetString("OpenInCompareEditor_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in compare editor title.
        /// </summary>
        public static string OpenInCompareEditor_Title {
            get {
                return ResourceManager.GetString("OpenInCompareEditor_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open log file action.
        /// </summary>
        public static string OpenLogFileAction {
            get {
                return ResourceManager.GetString("OpenLogFileAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open merge editor.
        /// </summary>
        public static string OpenMergeEditor {
            get {
                return ResourceManager.GetString("OpenMergeEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other team project area.
        /// </summary>
        public static string OtherTeamProjectArea {
            get {
                return ResourceManager.GetString("OtherTeamProjectArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other user.
        /// </summary>
        public static string OtherUser {
            get {
                return ResourceManager.GetString("OtherUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outgoing.
        /// </summary>
        public static string Outgoing {
            get {
                return ResourceManager.GetString("Outgoing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PC zoom mode no incoming change sets.
        /// </summary>
        public static string PC_ZoomMode_NoIncomingChangeSets {
            get {
                return ResourceManager.GetString("PC_ZoomMode_NoIncomingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PC zoom mode no outgoing change sets.
        /// </summary>
        public static string PC_ZoomMode_NoOutgoingChangeSets {
            get {
                return ResourceManager.GetString("PC_ZoomMode_NoOutgoingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PC zoom mode no suspended change sets.
        /// </summary>
        public static string PC_ZoomMode_NoSuspendedChangeSets {
            get {
                return ResourceManager.GetString("PC_ZoomMode_NoSuspendedChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Partial deliver warning.
        /// </summary>
        public static string PartialDeliverWarning {
            get {
                return ResourceManager.GetString("PartialDeliverWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch added to pending changes.
        /// </summary>
        public static string PatchAddedToPendingChanges {
            get {
                return ResourceManager.GetString("PatchAddedToPendingChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patch added to pending changes message.
        /// </summary>
        public static string PatchAddedToPendingChangesMessage {
            get {
                return ResourceManager.GetString("PatchAddedToPendingChangesMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending.
        /// </summary>
        public static string Pending {
            get {
                return ResourceManager.GetString("Pending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending changes control hint build errors.
        /// </summary>
        public static string PendingChangesControlHintBuildErrors {
            get {
                return ResourceManager.GetString("PendingChangesControlHintBuildErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending changes tool window title.
        /// </summary>
        public static string PendingChangesToolWindowTitle {
            get {
                return ResourceManager.GetString("PendingChangesToolWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending changes tool window title with caption: {0}, {1}.
        /// </summary>
        public static string PendingChangesToolWindowTitleWithCaption {
            get {
                return ResourceManager.GetString("PendingChangesToolWindowTitleWithCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending changes update.
        /// </summary>
        public static string PendingChangesUpdate {
            get {
                return ResourceManager.GetString("PendingChangesUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending changes view title.
        /// </summary>
        public static string PendingChangesViewTitle {
            get {
                return ResourceManager.GetString("PendingChangesViewTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending patched warning dialog message.
        /// </summary>
        public static string PendingPatchedWarningDialogMessage {
            get {
                return ResourceManager.GetString("PendingPatchedWarningDialogMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending patched warning dialog title.
        /// </summary>
        public static string PendingPatchedWarningDialogTitle {
            get {
                return ResourceManager.GetString("PendingPatchedWarningDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending patches.
        /// </summary>
        public static string PendingPatches {
            get {
                return ResourceManager.GetString("PendingPatches", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem accepting changes.
        /// </summary>
        public static string ProblemAcceptingChanges {
            get {
                return ResourceManager.GetString("ProblemAcceptingChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem applying patch.
        /// </summary>
        public static string ProblemApplyingPatch {
            get {
                return ResourceManager.GetString("ProblemApplyingPatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem auto resolving conflicts.
        /// </summary>
        public static string ProblemAutoResolvingConflicts {
            get {
                return ResourceManager.GetString("ProblemAutoResolvingConflicts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem checking in changes.
        /// </summary>
        public static string ProblemCheckingInChanges {
            get {
                return ResourceManager.GetString("ProblemCheckingInChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem completing change sets.
        /// </summary>
        public static string ProblemCompletingChangeSets {
            get {
                return ResourceManager.GetString("ProblemCompletingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem computing change sets.
        /// </summary>
        public static string ProblemComputingChangeSets {
            get {
                return ResourceManager.GetString("ProblemComputingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem computing pending changes.
        /// </summary>
        public static string ProblemComputingPendingChanges {
            get {
                return ResourceManager.GetString("ProblemComputingPendingChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem creating baseline.
        /// </summary>
        public static string ProblemCreatingBaseline {
            get {
                return ResourceManager.GetString("ProblemCreatingBaseline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem creating change set.
        /// </summary>
        public static string ProblemCreatingChangeSet {
            get {
                return ResourceManager.GetString("ProblemCreatingChangeSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem creating snapshot.
        /// </summary>
        public static string ProblemCreatingSnapshot {
            get {
                return ResourceManager.GetString("ProblemCreatingSnapshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem delivering changes.
        /// </summary>
        public static string ProblemDeliveringChanges {
            get {
                return ResourceManager.GetString("ProblemDeliveringChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem discarding change sets.
        /// </summary>
        public static string ProblemDiscardingChangeSets {
            get {
                return ResourceManager.GetString("ProblemDiscardingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem fetching baselines.
        /// </summary>
        public static string ProblemFetchingBaselines {
            get {
                return ResourceManager.GetString("ProblemFetchingBaselines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem fetching components.
        /// </summary>
        public static string ProblemFetchingComponents {
            get {
                return ResourceManager.GetString("ProblemFetchingComponents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem fetching repository objects.
        /// </summary>
        public static string ProblemFetchingRepositoryObjects {
            get {
                return ResourceManager.GetString("ProblemFetchingRepositoryObjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem fetching snapshots.
        /// </summary>
        public static string ProblemFetchingSnapshots {
            get {
                return ResourceManager.GetString("ProblemFetchingSnapshots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem opening compare editor.
        /// </summary>
        public static string ProblemOpeningCompareEditor {
            get {
                return ResourceManager.GetString("ProblemOpeningCompareEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem opening merge editor.
        /// </summary>
        public static string ProblemOpeningMergeEditor {
            get {
                return ResourceManager.GetString("ProblemOpeningMergeEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem refreshing workspace.
        /// </summary>
        public static string ProblemRefreshingWorkspace {
            get {
                return ResourceManager.GetString("ProblemRefreshingWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem relocating changes.
        /// </summary>
        public static string ProblemRelocatingChanges {
            get {
                return ResourceManager.GetString("ProblemRelocatingChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem replacing component.
        /// </summary>
        public static string ProblemReplacingComponent {
            get {
                return ResourceManager.GetString("ProblemReplacingComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem replacing workspace.
        /// </summary>
        public static string ProblemReplacingWorkspace {
            get {
                return ResourceManager.GetString("ProblemReplacingWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem resolving conflicts with merged.
        /// </summary>
        public static string ProblemResolvingConflictsWithMerged {
            get {
                return ResourceManager.GetString("ProblemResolvingConflictsWithMerged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem resolving conflicts with mine.
        /// </summary>
        public static string ProblemResolvingConflictsWithMine {
            get {
                return ResourceManager.GetString("ProblemResolvingConflictsWithMine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem resolving conflicts with proposed.
        /// </summary>
        public static string ProblemResolvingConflictsWithProposed {
            get {
                return ResourceManager.GetString("ProblemResolvingConflictsWithProposed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem resolving work items.
        /// </summary>
        public static string ProblemResolvingWorkItems {
            get {
                return ResourceManager.GetString("ProblemResolvingWorkItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem resuming suspended change sets.
        /// </summary>
        public static string ProblemResumingSuspendedChangeSets {
            get {
                return ResourceManager.GetString("ProblemResumingSuspendedChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem set currrent change set.
        /// </summary>
        public static string ProblemSetCurrrentChangeSet {
            get {
                return ResourceManager.GetString("ProblemSetCurrrentChangeSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem suspending change sets.
        /// </summary>
        public static string ProblemSuspendingChangeSets {
            get {
                return ResourceManager.GetString("ProblemSuspendingChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem undoing changes.
        /// </summary>
        public static string ProblemUndoingChanges {
            get {
                return ResourceManager.GetString("ProblemUndoingChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem unloading workspace.
        /// </summary>
        public static string ProblemUnloadingWorkspace {
            get {
                return ResourceManager.GetString("ProblemUnloadingWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problems while loading component as.
        /// </summary>
        public static string ProblemsWhileLoadingComponentAs {
            get {
                return ResourceManager.GetString("ProblemsWhileLoadingComponentAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problems while loading workspace.
        /// </summary>
        public static string ProblemsWhileLoadingWorkspace {
            get {
                return ResourceManager.GetString("ProblemsWhileLoadingWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing.
        /// </summary>
        public static string Processing {
            get {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project failed analysis error: {0}, {1}.
        /// </summary>
        public static string ProjectFailedAnalysisError {
            get {
                return ResourceManager.GetString("ProjectFailedAnalysisError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project output file not vald.
        /// </summary>
        public static string ProjectOutputFileNotValdMsg {
            get {
                return ResourceManager.GetString("ProjectOutputFileNotValdMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project output file not valid error: {0}.
        /// </summary>
        public static string ProjectOutputFileNotValidError {
            get {
                return ResourceManager.GetString("ProjectOutputFileNotValidError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Projects reload question.
        /// </summary>
        public static string ProjectsReloadQuestion {
            get {
                return ResourceManager.GetString("ProjectsReloadQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RTC dialog refresh sandbox main.
        /// </summary>
        public static string RTCDialog_RefreshSandbox_main {
            get {
                return ResourceManager.GetString("RTCDialog_RefreshSandbox_main", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh local changes command.
        /// </summary>
        public static string RefreshLocalChangesCommand {
            get {
                return ResourceManager.GetString("RefreshLocalChangesCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh local changes failed.
        /// </summary>
        public static string RefreshLocalChanges_Failed {
            get {
                return ResourceManager.GetString("RefreshLocalChanges_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh local changes.
        /// </summary>
        public static string RefreshLocalChanges_Progress {
            get {
                return ResourceManager.GetString("RefreshLocalChanges_Progress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh local changes title: {0}.
        /// </summary>
        public static string RefreshLocalChanges_Title {
            get {
                return ResourceManager.GetString("RefreshLocalChanges_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh sandbox: {0}.
        /// </summary>
        public static string RefreshSandbox {
            get {
                return ResourceManager.GetString("RefreshSandbox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh sandbox dialog source.
        /// </summary>
        public static string RefreshSandboxDialog_source {
            get {
                return ResourceManager.GetString("RefreshSandboxDialog_source", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh workspace.
        /// </summary>
        public static string RefreshWorkspace {
            get {
                return ResourceManager.GetString("RefreshWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refreshing component: {0}.
        /// </summary>
        public static string RefreshingComponent {
            get {
                return ResourceManager.GetString("RefreshingComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refreshing workspace.
        /// </summary>
        public static string RefreshingWorkspace {
            get {
                return ResourceManager.GetString("RefreshingWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Related artifacts.
        /// </summary>
        public static string RelatedArtifacts_Menu {
            get {
                return ResourceManager.GetString("RelatedArtifacts_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reload out of sync info 1.
        /// </summary>
        public static string ReloadOutOfSyncInfo1 {
            get {
                return ResourceManager.GetString("ReloadOutOfSyncInfo1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reload out of sync info 2.
        /// </summary>
        public static string ReloadOutOfSyncInfo2 {
            get {
                return ResourceManager.GetString("ReloadOutOfSyncInfo2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Relocate changes.
        /// </summary>
        public static string RelocateChanges {
            get {
                return ResourceManager.GetString("RelocateChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove CR confirm.
        /// </summary>
        public static string RemoveCRConfirm {
            get {
                return ResourceManager.GetString("RemoveCRConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove change request failed.
        /// </summary>
        public static string RemoveChangeRequestFailed {
            get {
                return ResourceManager.GetString("RemoveChangeRequestFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove change requests cmd.
        /// </summary>
        public static string RemoveChangeRequestsCmd {
            get {
                return ResourceManager.GetString("RemoveChangeRequestsCmd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove change requests menu.
        /// </summary>
        public static string RemoveChangeRequestsMenu {
            get {
                return ResourceManager.GetString("RemoveChangeRequestsMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove change requests select.
        /// </summary>
        public static string RemoveChangeRequestsSelectMsg {
            get {
                return ResourceManager.GetString("RemoveChangeRequestsSelectMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove from ignore.
        /// </summary>
        public static string RemoveFromIgnore_Menu {
            get {
                return ResourceManager.GetString("RemoveFromIgnore_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove on work item.
        /// </summary>
        public static string RemoveOnWorkItem_Menu {
            get {
                return ResourceManager.GetString("RemoveOnWorkItem_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove pending patches command.
        /// </summary>
        public static string RemovePendingPatchesCommand {
            get {
                return ResourceManager.GetString("RemovePendingPatchesCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove pending patches failed.
        /// </summary>
        public static string RemovePendingPatches_Failed {
            get {
                return ResourceManager.GetString("RemovePendingPatches_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove pending patches title.
        /// </summary>
        public static string RemovePendingPatches_Title {
            get {
                return ResourceManager.GetString("RemovePendingPatches_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove work item.
        /// </summary>
        public static string RemoveWorkItem_Menu {
            get {
                return ResourceManager.GetString("RemoveWorkItem_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove work items.
        /// </summary>
        public static string RemoveWorkItems {
            get {
                return ResourceManager.GetString("RemoveWorkItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove work items warning.
        /// </summary>
        public static string RemoveWorkItemsWarning {
            get {
                return ResourceManager.GetString("RemoveWorkItemsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing change request.
        /// </summary>
        public static string RemovingChangeRequest {
            get {
                return ResourceManager.GetString("RemovingChangeRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace component.
        /// </summary>
        public static string ReplaceComponent {
            get {
                return ResourceManager.GetString("ReplaceComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace component does not contain.
        /// </summary>
        public static string ReplaceComponentDoesNotContain {
            get {
                return ResourceManager.GetString("ReplaceComponentDoesNotContain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace in flow target title.
        /// </summary>
        public static string ReplaceInFlowTargetTitle {
            get {
                return ResourceManager.GetString("ReplaceInFlowTargetTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace in flow target warning message.
        /// </summary>
        public static string ReplaceInFlowTargetWarningMessage {
            get {
                return ResourceManager.GetString("ReplaceInFlowTargetWarningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace in flow target warning title.
        /// </summary>
        public static string ReplaceInFlowTargetWarningTitle {
            get {
                return ResourceManager.GetString("ReplaceInFlowTargetWarningTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace in flow target: {0}.
        /// </summary>
        public static string ReplaceInFlowTarget_Menu {
            get {
                return ResourceManager.GetString("ReplaceInFlowTarget_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace warning check in.
        /// </summary>
        public static string ReplaceWarningCheckIn {
            get {
                return ResourceManager.GetString("ReplaceWarningCheckIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace with snapshot panel summary.
        /// </summary>
        public static string ReplaceWithSnapshotPanelSummary {
            get {
                return ResourceManager.GetString("ReplaceWithSnapshotPanelSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace with snapshot window title.
        /// </summary>
        public static string ReplaceWithSnapshotWindowTitle {
            get {
                return ResourceManager.GetString("ReplaceWithSnapshotWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace with.
        /// </summary>
        public static string ReplaceWith_Menu {
            get {
                return ResourceManager.GetString("ReplaceWith_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace workspace.
        /// </summary>
        public static string ReplaceWorkspace {
            get {
                return ResourceManager.GetString("ReplaceWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replaced decorator.
        /// </summary>
        public static string ReplacedDecorator {
            get {
                return ResourceManager.GetString("ReplacedDecorator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve as merged.
        /// </summary>
        public static string ResolveAsMerged {
            get {
                return ResourceManager.GetString("ResolveAsMerged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve as merged command.
        /// </summary>
        public static string ResolveAsMergedCommand {
            get {
                return ResourceManager.GetString("ResolveAsMergedCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve as merged failed unmerged changes.
        /// </summary>
        public static string ResolveAsMergedFailedUnmergedChanges {
            get {
                return ResourceManager.GetString("ResolveAsMergedFailedUnmergedChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve as merged requires other resolved.
        /// </summary>
        public static string ResolveAsMergedRequiresOtherResolved {
            get {
                return ResourceManager.GetString("ResolveAsMergedRequiresOtherResolved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve as merged warning overwrite.
        /// </summary>
        public static string ResolveAsMergedWarningOverwrite {
            get {
                return ResourceManager.GetString("ResolveAsMergedWarningOverwrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve with mine.
        /// </summary>
        public static string ResolveWithMine {
            get {
                return ResourceManager.GetString("ResolveWithMine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve with mine command.
        /// </summary>
        public static string ResolveWithMineCommand {
            get {
                return ResourceManager.GetString("ResolveWithMineCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve with mine requires other resolved.
        /// </summary>
        public static string ResolveWithMineRequiresOtherResolved {
            get {
                return ResourceManager.GetString("ResolveWithMineRequiresOtherResolved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve with mine warning overwrite.
        /// </summary>
        public static string ResolveWithMineWarningOverwrite {
            get {
                return ResourceManager.GetString("ResolveWithMineWarningOverwrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve with proposed.
        /// </summary>
        public static string ResolveWithProposed {
            get {
                return ResourceManager.GetString("ResolveWithProposed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve with proposed command.
        /// </summary>
        public static string ResolveWithProposedCommand {
            get {
                return ResourceManager.GetString("ResolveWithProposedCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve with proposed requires other resolved.
        /// </summary>
        public static string ResolveWithProposedRequiresOtherResolved {
            get {
                return ResourceManager.GetString("ResolveWithProposedRequiresOtherResolved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve with proposed warning overwrite.
        /// </summary>
        public static string ResolveWithProposedWarningOverwrite {
            get {
                return ResourceManager.GetString("ResolveWithProposedWarningOverwrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve work item.
        /// </summary>
        public static string ResolveWorkItem_Menu {
            get {
                return ResourceManager.GetString("ResolveWorkItem_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolve work items.
        /// </summary>
        public static string ResolveWorkItems {
            get {
                return ResourceManager.GetString("ResolveWorkItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolving workitems.
        /// </summary>
        public static string ResolvingWorkitems {
            get {
                return ResourceManager.GetString("ResolvingWorkitems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resource out of sync.
        /// </summary>
        public static string ResourceOutOfSync {
            get {
                return ResourceManager.GetString("ResourceOutOfSync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restructure history: {0}.
        /// </summary>
        public static string RestructureHistory {
            get {
                return ResourceManager.GetString("RestructureHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resume command.
        /// </summary>
        public static string ResumeCommand {
            get {
                return ResourceManager.GetString("ResumeCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resume suspended change sets.
        /// </summary>
        public static string ResumeSuspendedChangeSets {
            get {
                return ResourceManager.GetString("ResumeSuspendedChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resume warning check in.
        /// </summary>
        public static string ResumeWarningCheckIn {
            get {
                return ResourceManager.GetString("ResumeWarningCheckIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resume warning complete overlap.
        /// </summary>
        public static string ResumeWarningCompleteOverlap {
            get {
                return ResourceManager.GetString("ResumeWarningCompleteOverlap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reverse change set.
        /// </summary>
        public static string ReverseChangeSet_Menu {
            get {
                return ResourceManager.GetString("ReverseChangeSet_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Running code analysis tool: {0}.
        /// </summary>
        public static string RunningCodeAnalysisToolMsg {
            get {
                return ResourceManager.GetString("RunningCodeAnalysisToolMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search change sets caption.
        /// </summary>
        public static string SearchChangeSetsCaption {
            get {
                return ResourceManager.GetString("SearchChangeSetsCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search components caption.
        /// </summary>
        public static string SearchComponentsCaption {
            get {
                return ResourceManager.GetString("SearchComponentsCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search files command.
        /// </summary>
        public static string SearchFilesCommand {
            get {
                return ResourceManager.GetString("SearchFilesCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search files failed message.
        /// </summary>
        public static string SearchFiles_FailedMessage {
            get {
                return ResourceManager.GetString("SearchFiles_FailedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search files go to next.
        /// </summary>
        public static string SearchFiles_GoToNext {
            get {
                return ResourceManager.GetString("SearchFiles_GoToNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search files go to next occurence of: {0}.
        /// </summary>
        public static string SearchFiles_GoToNextOccurenceOf {
            get {
                return ResourceManager.GetString("SearchFiles_GoToNextOccurenceOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search files go to previous.
        /// </summary>
        public static string SearchFiles_GoToPrevious {
            get {
                return ResourceManager.GetString("SearchFiles_GoToPrevious", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search files go to previous occurence of: {0}.
        /// </summary>
        public static string SearchFiles_GoToPreviousOccurenceOf {
            get {
                return ResourceManager.GetString("SearchFiles_GoToPreviousOccurenceOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search files no result found of: {0}.
        /// </summary>
        public static string SearchFiles_NoResultFoundOf {
            get {
                return ResourceManager.GetString("SearchFiles_NoResultFoundOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search files text box initial input.
        /// </summary>
        public static string SearchFiles_TextBox_InitialInput {
            get {
                return ResourceManager.GetString("SearchFiles_TextBox_InitialInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search files title.
        /// </summary>
        public static string SearchFiles_Title {
            get {
                return ResourceManager.GetString("SearchFiles_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search snapshots caption.
        /// </summary>
        public static string SearchSnapshotsCaption {
            get {
                return ResourceManager.GetString("SearchSnapshotsCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search streams.
        /// </summary>
        public static string SearchStreams {
            get {
                return ResourceManager.GetString("SearchStreams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search workspace stream caption.
        /// </summary>
        public static string SearchWorkspaceStreamCaption {
            get {
                return ResourceManager.GetString("SearchWorkspaceStreamCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search workspace.
        /// </summary>
        public static string SearchWorkspace_Menu {
            get {
                return ResourceManager.GetString("SearchWorkspace_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Searching through project areas.
        /// </summary>
        public static string SearchingThroughProjectAreas {
            get {
                return ResourceManager.GetString("SearchingThroughProjectAreas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select baseline to replace.
        /// </summary>
        public static string SelectBaselineToReplace {
            get {
                return ResourceManager.GetString("SelectBaselineToReplace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select change request title.
        /// </summary>
        public static string SelectChangeRequestTitle {
            get {
                return ResourceManager.GetString("SelectChangeRequestTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select change request type.
        /// </summary>
        public static string SelectChangeRequestType {
            get {
                return ResourceManager.GetString("SelectChangeRequestType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select type dlg title.
        /// </summary>
        public static string SelectTypeDlgTitle {
            get {
                return ResourceManager.GetString("SelectTypeDlgTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select users.
        /// </summary>
        public static string SelectUsers {
            get {
                return ResourceManager.GetString("SelectUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select users for search.
        /// </summary>
        public static string SelectUsersForSearch {
            get {
                return ResourceManager.GetString("SelectUsersForSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set current command.
        /// </summary>
        public static string SetCurrentCommand {
            get {
                return ResourceManager.GetString("SetCurrentCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set currrent change set.
        /// </summary>
        public static string SetCurrrentChangeSet {
            get {
                return ResourceManager.GetString("SetCurrrentChangeSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show snapshots command.
        /// </summary>
        public static string ShowSnapshotsCommand {
            get {
                return ResourceManager.GetString("ShowSnapshotsCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show snapshots.
        /// </summary>
        public static string ShowSnapshots_Menu {
            get {
                return ResourceManager.GetString("ShowSnapshots_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show workspace stream.
        /// </summary>
        public static string ShowWorkspaceStream {
            get {
                return ResourceManager.GetString("ShowWorkspaceStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing all baselines.
        /// </summary>
        public static string ShowingAllBaselines {
            get {
                return ResourceManager.GetString("ShowingAllBaselines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing worksapce baselines: {0}.
        /// </summary>
        public static string ShowingWorksapceBaselines {
            get {
                return ResourceManager.GetString("ShowingWorksapceBaselines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot command.
        /// </summary>
        public static string SnapshotCommand {
            get {
                return ResourceManager.GetString("SnapshotCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot delete title.
        /// </summary>
        public static string SnapshotDeleteTitle {
            get {
                return ResourceManager.GetString("SnapshotDeleteTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot delete warning message: {0}, {1}.
        /// </summary>
        public static string SnapshotDeleteWarningMessage {
            get {
                return ResourceManager.GetString("SnapshotDeleteWarningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot delete.
        /// </summary>
        public static string SnapshotDelete_Menu {
            get {
                return ResourceManager.GetString("SnapshotDelete_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot list dialog display name: {0}, {1}.
        /// </summary>
        public static string SnapshotListDialogDisplayName {
            get {
                return ResourceManager.GetString("SnapshotListDialogDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot promote title.
        /// </summary>
        public static string SnapshotPromoteTitle {
            get {
                return ResourceManager.GetString("SnapshotPromoteTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot promote.
        /// </summary>
        public static string SnapshotPromote_Menu {
            get {
                return ResourceManager.GetString("SnapshotPromote_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stream.
        /// </summary>
        public static string Stream {
            get {
                return ResourceManager.GetString("Stream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Submit change set for review failed.
        /// </summary>
        public static string SubmitChangeSetForReviewFailed {
            get {
                return ResourceManager.GetString("SubmitChangeSetForReviewFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Submit change set for review title.
        /// </summary>
        public static string SubmitChangeSetForReviewTitle {
            get {
                return ResourceManager.GetString("SubmitChangeSetForReviewTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Submit change set for review warning check in.
        /// </summary>
        public static string SubmitChangeSetForReviewWarningCheckIn {
            get {
                return ResourceManager.GetString("SubmitChangeSetForReviewWarningCheckIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Submit change set for review.
        /// </summary>
        public static string SubmitChangeSetForReview_Menu {
            get {
                return ResourceManager.GetString("SubmitChangeSetForReview_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suspend change sets.
        /// </summary>
        public static string SuspendChangeSets {
            get {
                return ResourceManager.GetString("SuspendChangeSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suspend command.
        /// </summary>
        public static string SuspendCommand {
            get {
                return ResourceManager.GetString("SuspendCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suspend overlap.
        /// </summary>
        public static string SuspendOverlap {
            get {
                return ResourceManager.GetString("SuspendOverlap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suspend warning check in.
        /// </summary>
        public static string SuspendWarningCheckIn {
            get {
                return ResourceManager.GetString("SuspendWarningCheckIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suspended.
        /// </summary>
        public static string Suspended {
            get {
                return ResourceManager.GetString("Suspended", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title reordering required.
        /// </summary>
        public static string TitleReorderingRequired {
            get {
                return ResourceManager.GetString("TitleReorderingRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo changes warning.
        /// </summary>
        public static string UndoChangesWarning {
            get {
                return ResourceManager.GetString("UndoChangesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo checked in changes.
        /// </summary>
        public static string UndoCheckedInChanges {
            get {
                return ResourceManager.GetString("UndoCheckedInChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo command.
        /// </summary>
        public static string UndoCommand {
            get {
                return ResourceManager.GetString("UndoCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo local changes.
        /// </summary>
        public static string UndoLocalChanges {
            get {
                return ResourceManager.GetString("UndoLocalChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unload command.
        /// </summary>
        public static string UnloadCommand {
            get {
                return ResourceManager.GetString("UnloadCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unload workspace.
        /// </summary>
        public static string UnloadWorkspace {
            get {
                return ResourceManager.GetString("UnloadWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unload workspace and component handler delete folder warning.
        /// </summary>
        public static string UnloadWorkspaceAndComponentHandler_DeleteFolderWarning {
            get {
                return ResourceManager.GetString("UnloadWorkspaceAndComponentHandler_DeleteFolderWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unload workspace and component handler solution closed warning.
        /// </summary>
        public static string UnloadWorkspaceAndComponentHandler_SolutionClosedWarning {
            get {
                return ResourceManager.GetString("UnloadWorkspaceAndComponentHandler_SolutionClosedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unload workspace and component handler unload component warning.
        /// </summary>
        public static string UnloadWorkspaceAndComponentHandler_UnloadComponentWarning {
            get {
                return ResourceManager.GetString("UnloadWorkspaceAndComponentHandler_UnloadComponentWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unload workspace and component handler unload components warning.
        /// </summary>
        public static string UnloadWorkspaceAndComponentHandler_UnloadComponentsWarning {
            get {
                return ResourceManager.GetString("UnloadWorkspaceAndComponentHandler_UnloadComponentsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unload workspace and component handler unresolved changes warning.
        /// </summary>
        public static string UnloadWorkspaceAndComponentHandler_UnresolvedChangesWarning {
            get {
                return ResourceManager.GetString("UnloadWorkspaceAndComponentHandler_UnresolvedChangesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unload workspace warning.
        /// </summary>
        public static string UnloadWorkspaceWarning {
            get {
                return ResourceManager.GetString("UnloadWorkspaceWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unload.
        /// </summary>
        public static string Unload_Menu {
            get {
                return ResourceManager.GetString("Unload_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unlock resources failed.
        /// </summary>
        public static string UnlockResourcesFailed {
            get {
                return ResourceManager.GetString("UnlockResourcesFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unlock resources title.
        /// </summary>
        public static string UnlockResourcesTitle {
            get {
                return ResourceManager.GetString("UnlockResourcesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unlock resources.
        /// </summary>
        public static string UnlockResources_Menu {
            get {
                return ResourceManager.GetString("UnlockResources_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unresolved.
        /// </summary>
        public static string Unresolved {
            get {
                return ResourceManager.GetString("Unresolved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating same occurrences.
        /// </summary>
        public static string UpdatingSameOccurrences {
            get {
                return ResourceManager.GetString("UpdatingSameOccurrences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Worksapce or stream.
        /// </summary>
        public static string WorksapceOrStream {
            get {
                return ResourceManager.GetString("WorksapceOrStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel button access.
        /// </summary>
        public static string cancelButtonAccess {
            get {
                return ResourceManager.GetString("cancelButtonAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ok button access.
        /// </summary>
        public static string okButtonAccess {
            get {
                return ResourceManager.GetString("okButtonAccess", resourceCulture);
            }
        }
    }
}
