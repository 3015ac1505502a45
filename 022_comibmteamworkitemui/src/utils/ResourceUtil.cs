/*
 * Static read-only properties that forward to WorkItemUIResources, grouped by region after the
 * screen that uses them, so callers reach localized strings through one class. Nothing is stored
 * here: each getter reads the resource at call time. Some property names differ from the resource
 * key they read, so search by the key when a string needs changing.
 */
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.utils
{
    public class ResourceUtil
    {
        #region From WorkItemResources

        /// <summary>
        /// Renaming a property here breaks its callers, while the resource key it reads can change
        /// without touching them.
        /// </summary>
        public static string WorkItemsIncludedInBuildMsg { get { return WorkItemUIResources.WorkItemsIncludedInBuildMsg; } }

        public static string WorkItemsReportedInBuildMsg { get { return WorkItemUIResources.WorkItemsReportedInBuildMsg; } }

        /// <summary>
        /// The _Menu variants read separate resources, so the text on a menu can differ from the
        /// same action's text elsewhere.
        /// </summary>
        public static string OpenWorkItem_Menu { get { return WorkItemUIResources.OpenWorkItem_Menu; } }

        public static string OpenWorkItem { get { return WorkItemUIResources.OpenWorkItem; } }

        public static string OpenWorkItems { get { return WorkItemUIResources.OpenWorkItems; } }

        public static string OpenWorkItems_Menu { get { return WorkItemUIResources.OpenWorkItems_Menu; } }

        public static string ShowWorkItems { get { return WorkItemUIResources.ShowWorkItems; } }

        public static string ShowWorkItems_Menu { get { return WorkItemUIResources.ShowWorkItems_Menu; } }

        public static string AssociateWorkItem_Menu { get { return WorkItemUIResources.AssociateWorkItem_Menu; } }

        public static string AssociateWorkItemMsg { get { return WorkItemUIResources.AssociateWorkItemMsg; } }

        public static string ErrorAssociateWorkItem { get { return WorkItemUIResources.ErrorAssociateWorkItem; } }

        public static string WorkItemsIncludedInBuild { get { return WorkItemUIResources.WorkItemsIncludedInBuild; } }

        public static string WorkItemsAgainstTheBuild { get { return WorkItemUIResources.WorkItemsAgainstTheBuild; } }

        /// <summary>
        /// The property name differs from its key; it reads FETCH_WORKITEMS_FAILED.
        /// </summary>
        public static string ErrorFetchingWorkItems { get { return WorkItemUIResources.FETCH_WORKITEMS_FAILED; } }

        /// <summary>
        /// An empty list shows this message, apart from the error above, so a failed fetch and a
        /// fetch with no results read differently.
        /// </summary>
        public static string NoWorkItemsToDisplay { get { return WorkItemUIResources.NoWorkItemsToDisplay; } }

        #endregion

        #region Resources From SetupPage.xaml.cs

        /// <summary>
        /// This is the message shown when no project area connection is available.
        /// </summary>
        public static string SetupWorkItemViewPage_NOT_CONNECTED_TO_PROJECT_AREA { get { return WorkItemUIResources.SetupWorkItemViewPage_NOT_CONNECTED_TO_PROJECT_AREA; } }

        #endregion

        #region Resources From WorkItemSelectionDialog.xaml.cs

        public static string WorkItemSelectionDialog_SEARCHING { get { return WorkItemUIResources.WorkItemSelectionDialog_SEARCHING; } }

        /// <summary>
        /// Singular and plural result messages are separate resources, so choosing between them by
        /// the count is left to the caller.
        /// </summary>
        public static string WorkItemSelectionDialog_ONE_WORKITEM_FOUND { get { return WorkItemUIResources.WorkItemSelectionDialog_ONE_WORKITEM_FOUND; } }

        public static string WorkItemSelectionDialog_WORKITEMS_FOUND { get { return WorkItemUIResources.WorkItemSelectionDialog_WORKITEMS_FOUND; } }

        #endregion

        #region Resources From LightweightWorkItemEditor.xaml.cs

        /// <summary>
        /// This reads the status text shown while a work item loads into the lightweight editor.
        /// </summary>
        public static string RETRIEVING_WORK_ITEM { get { return WorkItemUIResources.RETRIEVING_WORK_ITEM; } }

        #endregion

        #region Resources From LightweightWorkItemCreator.xaml.cs

        /// <summary>
        /// The localized counterpart of the unlocalized WorkItemUIConstants string of the same
        /// name.
        /// </summary>
        public static string LightweightWorkItemCreator_WorkItemType_Any { get { return WorkItemUIResources.LightweightWorkItemCreator_WorkItemType_Any; } }

        /// <summary>
        /// The name is kept as declared, and it matches its resource key.
        /// </summary>
        public static string LighweightWorkItemCreator_CONTEXT_PROJECTAREA_NULL { get { return WorkItemUIResources.LighweightWorkItemCreator_CONTEXT_PROJECTAREA_NULL; } }

        public static string ERROR_WorkItemCreationFailed { get { return WorkItemUIResources.ERROR_WorkItemCreationFailed; } }

        #endregion

        #region Resources From RepositoryExplorer.xaml.cs

        /// <summary>
        /// The property name differs from its key; it reads WorkItemExplorer_QUICK_EDIT_Menu.
        /// </summary>
        public static string QuickEditWorkItem_Menu { get { return WorkItemUIResources.WorkItemExplorer_QUICK_EDIT_Menu; } }

        #endregion

        #region Resources From WorkItemQuickEditor.cs

        /// <summary>
        /// The property name differs from its key; it reads Quick_Edit_Select_Message.
        /// </summary>
        public static string SelectWorkItems { get { return WorkItemUIResources.Quick_Edit_Select_Message; } }

        /// <summary>
        /// This reads the error text for a work item that fails to open in the quick editor.
        /// </summary>
        public static string ErrorOpenWorkItem { get { return WorkItemUIResources.ErrorOpenWorkItem; } }

        #endregion

        #region Resources From DeliverAndResolveWizard.cs

        /// <summary>
        /// Page one offers two choices, creating a new work item or selecting an existing one, and
        /// each has its own radio button text.
        /// </summary>
        public static string DeliverAndResolveWizardPage1_PannelName { get { return WorkItemUIResources.DeliverAndResolveWizardPage1_PannelName; } }
        public static string DeliverAndResolveWizardPage1_PannelSummary { get { return WorkItemUIResources.DeliverAndResolveWizardPage1_PannelSummary; } }
        public static string DeliverAndResolveWizardPage1_RadioButton_CreateNew { get { return WorkItemUIResources.DeliverAndResolveWizardPage1_RadioButton_CreateNew; } }
        public static string DeliverAndResolveWizardPage1_RadioButton_SelectExisting { get { return WorkItemUIResources.DeliverAndResolveWizardPage1_RadioButton_SelectExisting; } }

        public static string DeliverAndResolveWizardPage2_PannelName { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_PannelName; } }
        public static string DeliverAndResolveWizardPage2_PannelSummary { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_PannelSummary; } }
        /// <summary>
        /// The SubmitForReview strings share this region because that wizard reuses the deliver and
        /// resolve pages with different text.
        /// </summary>
        public static string SubmitForReviewWizardPage2_PannelName { get { return WorkItemUIResources.SubmitForReviewWizardPage2_PannelName; } }
        public static string SubmitForReviewWizardPage2_PannelSummary { get { return WorkItemUIResources.SubmitForReviewWizardPage2_PannelSummary; } }
        public static string DeliverAndResolveWizardPage2_CheckBox_ResolveWorkItems { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_CheckBox_ResolveWorkItems; } }
        /// <summary>
        /// This is the submit for review counterpart of the resolve check box above.
        /// </summary>
        public static string SubmitForReviewWizardPage2_CheckBox_SuspendChangeSets { get { return WorkItemUIResources.SubmitForReviewWizardPage2_CheckBox_SuspendChangeSets; } }
        public static string DeliverAndResolveWizardPage2_TextBlock_AddComment { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_TextBlock_AddComment; } }
        public static string DeliverAndResolveWizardPage2_GroupBox_Review { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_GroupBox_Review; } }
        public static string DeliverAndResolveWizardPage2_TextBlock_ReviewMessage { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_TextBlock_ReviewMessage; } }
        /// <summary>
        /// Adding and removing reviewers use separate button texts.
        /// </summary>
        public static string DeliverAndResolveWizardPage2_Button_AddReviewer { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_Button_AddReviewer; } }
        public static string DeliverAndResolveWizardPage2_Button_RemoveReviewer { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_Button_RemoveReviewer; } }
        public static string DeliverAndResolveWizardPage2_TextBlock_ReviewSubject { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_TextBlock_ReviewSubject; } }
        public static string DeliverAndResolveWizardPage2_TextBox_ReviewSubject { get { return WorkItemUIResources.DeliverAndResolveWizardPage2_TextBox_ReviewSubject; } }
        /// <summary>
        /// This pairs with the deliver and resolve review subject text box above.
        /// </summary>
        public static string SubmitForReviewWizardPage2_TextBox_ReviewSubject { get { return WorkItemUIResources.SubmitForReviewWizardPage2_TextBox_ReviewSubject; } }

        #endregion
    }


}
