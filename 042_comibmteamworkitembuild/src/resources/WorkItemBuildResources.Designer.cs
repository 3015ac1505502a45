namespace com.ibm.team.workitem.build.resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class WorkItemBuildResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("com.ibm.team.workitem.build.resources.WorkItemBuildResources", typeof(WorkItemBuildResources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Associate Work Item.
        /// </summary>
        internal static string AssociateWorkItem {
            get { return ResourceManager.GetString("AssociateWorkItem", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The work item could not be associated with the build {0}..
        /// </summary>
        internal static string AssociateWorkItemError {
            get { return ResourceManager.GetString("AssociateWorkItemError", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fetching work items....
        /// </summary>
        internal static string FetchingWorkItems {
            get { return ResourceManager.GetString("FetchingWorkItems", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The work items of the build {0} could not be fetched..
        /// </summary>
        internal static string FetchingWorkItemsError {
            get { return ResourceManager.GetString("FetchingWorkItemsError", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The build {0} has no such work items..
        /// </summary>
        internal static string NoWorkItems {
            get { return ResourceManager.GetString("NoWorkItems", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Work Items Included in {0}.
        /// </summary>
        internal static string WorkItemsIncluded {
            get { return ResourceManager.GetString("WorkItemsIncluded", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Work Items Reported against {0}.
        /// </summary>
        internal static string WorkItemsReported {
            get { return ResourceManager.GetString("WorkItemsReported", resourceCulture); }
        }
    }
}
