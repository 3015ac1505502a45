namespace com.ibm.team.scm.workitem.resources
{
    /// <summary>
    /// The strings of 024's SCM work item utilities (deliver, check in and deliver, delete and
    /// deliver, associate and remove work items), from ScmWorkItemLibraryResources.resx.
    /// </summary>
    internal class ScmWorkItemLibraryResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("com.ibm.team.scm.workitem.resources.ScmWorkItemLibraryResources", typeof(ScmWorkItemLibraryResources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>Looks up a localized string similar to Associated Work Items</summary>
        internal static string AssociatedWorkItems { get { return ResourceManager.GetString("AssociatedWorkItems", Culture); } }

        /// <summary>Looks up a localized string similar to Associate Work Items</summary>
        internal static string Associateworkitems { get { return ResourceManager.GetString("Associateworkitems", Culture); } }

        /// <summary>Looks up a localized string similar to Associating work items...</summary>
        internal static string AssociatingWorkItemsInProgress { get { return ResourceManager.GetString("AssociatingWorkItemsInProgress", Culture); } }

        /// <summary>Looks up a localized string similar to Associating work items with the change sets...</summary>
        internal static string Associteworkitemsprogress { get { return ResourceManager.GetString("Associteworkitemsprogress", Culture); } }

        /// <summary>Looks up a localized string similar to Check In and Deliver</summary>
        internal static string CheckInDeliver { get { return ResourceManager.GetString("CheckInDeliver", Culture); } }

        /// <summary>Looks up a localized string similar to The changes could not be checked in and delivered.</summary>
        internal static string CheckInDeliverError { get { return ResourceManager.GetString("CheckInDeliverError", Culture); } }

        /// <summary>Looks up a localized string similar to Checking in changes...</summary>
        internal static string CheckinInProgress { get { return ResourceManager.GetString("CheckinInProgress", Culture); } }

        /// <summary>Looks up a localized string similar to Checking in to a new change set...</summary>
        internal static string CreatingNewChangeset { get { return ResourceManager.GetString("CreatingNewChangeset", Culture); } }

        /// <summary>Looks up a localized string similar to Delivering changes...</summary>
        internal static string DELIVERING_CHANGES { get { return ResourceManager.GetString("DELIVERING_CHANGES", Culture); } }

        /// <summary>Looks up a localized string similar to The change sets could not be delivered.</summary>
        internal static string DELIVER_CHANGES_ERROR { get { return ResourceManager.GetString("DELIVER_CHANGES_ERROR", Culture); } }

        /// <summary>Looks up a localized string similar to Deliver Changes</summary>
        internal static string DELIVER_CHANGES_TITLE { get { return ResourceManager.GetString("DELIVER_CHANGES_TITLE", Culture); } }

        /// <summary>Looks up a localized string similar to Delete from Repository</summary>
        internal static string DeleteResources { get { return ResourceManager.GetString("DeleteResources", Culture); } }

        /// <summary>Looks up a localized string similar to The shared folders could not be deleted.</summary>
        internal static string DeleteResourcesError { get { return ResourceManager.GetString("DeleteResourcesError", Culture); } }

        /// <summary>Looks up a localized string similar to Deleting shared folders...</summary>
        internal static string DeleteResourcesInProgress { get { return ResourceManager.GetString("DeleteResourcesInProgress", Culture); } }

        /// <summary>Looks up a localized string similar to Preparing the change sets for deliver...</summary>
        internal static string DeliverInProgress { get { return ResourceManager.GetString("DeliverInProgress", Culture); } }

        /// <summary>Looks up a localized string similar to The shared folders are deleted in your sandbox. Deliver the deletion from the Pending Changes view.</summary>
        internal static string DeliverUsePC { get { return ResourceManager.GetString("DeliverUsePC", Culture); } }

        /// <summary>Looks up a localized string similar to Setting the change set comment...</summary>
        internal static string EditingChangeSetCommentProgress { get { return ResourceManager.GetString("EditingChangeSetCommentProgress", Culture); } }

        /// <summary>Looks up a localized string similar to The work items could not be associated with the change sets.</summary>
        internal static string ErrorAssociateWorkItem { get { return ResourceManager.GetString("ErrorAssociateWorkItem", Culture); } }

        /// <summary>Looks up a localized string similar to The work items could not be removed from the change set.</summary>
        internal static string ErrorRemoveWorkItem { get { return ResourceManager.GetString("ErrorRemoveWorkItem", Culture); } }

        /// <summary>Looks up a localized string similar to Getting the outgoing change sets...</summary>
        internal static string GetChangeSetInfo { get { return ResourceManager.GetString("GetChangeSetInfo", Culture); } }

        /// <summary>Looks up a localized string similar to The outgoing change sets could not be read.</summary>
        internal static string OutgoingChangeSetError { get { return ResourceManager.GetString("OutgoingChangeSetError", Culture); } }

        /// <summary>Looks up a localized string similar to Check In to a New Change Set and Deliver</summary>
        internal static string PushNewChanges { get { return ResourceManager.GetString("PushNewChanges", Culture); } }

        /// <summary>Looks up a localized string similar to The changes could not be checked in to a new change set.</summary>
        internal static string PushNewChangesError { get { return ResourceManager.GetString("PushNewChangesError", Culture); } }

        /// <summary>Looks up a localized string similar to Remove Work Items</summary>
        internal static string RemoveWorkItems { get { return ResourceManager.GetString("RemoveWorkItems", Culture); } }

        /// <summary>Looks up a localized string similar to Removing work items...</summary>
        internal static string RemoveWorkItemsInProgress { get { return ResourceManager.GetString("RemoveWorkItemsInProgress", Culture); } }

        /// <summary>Looks up a localized string similar to Updating the work item history...</summary>
        internal static string UpatingWIHistoryProgress { get { return ResourceManager.GetString("UpatingWIHistoryProgress", Culture); } }
    }
}
