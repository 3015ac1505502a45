namespace com.ibm.team.foundation.ui.resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class UiUtilsResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("com.ibm.team.foundation.ui.resources.UiUtilsResources", typeof(UiUtilsResources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to &lt; _Back.
        /// </summary>
        public static string Back_Button {
            get { return ResourceManager.GetString("Back_Button", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel_Button {
            get { return ResourceManager.GetString("Cancel_Button", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancelling....
        /// </summary>
        public static string Cancelling_Message {
            get { return ResourceManager.GetString("Cancelling_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Today {0}.
        /// </summary>
        public static string Date_Today {
            get { return ResourceManager.GetString("Date_Today", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yesterday {0}.
        /// </summary>
        public static string Date_Yesterday {
            get { return ResourceManager.GetString("Date_Yesterday", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description:.
        /// </summary>
        public static string Description_Label {
            get { return ResourceManager.GetString("Description_Label", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to discard all changes?.
        /// </summary>
        public static string Discard_Changes_Message {
            get { return ResourceManager.GetString("Discard_Changes_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Discard Changes.
        /// </summary>
        public static string Discard_Changes_Title {
            get { return ResourceManager.GetString("Discard_Changes_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to An error occurred while running the operation..
        /// </summary>
        public static string Error_Executing_Operation_Message {
            get { return ResourceManager.GetString("Error_Executing_Operation_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The editor could not be opened..
        /// </summary>
        public static string Error_Opening_Editor_Message {
            get { return ResourceManager.GetString("Error_Opening_Editor_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open Editor.
        /// </summary>
        public static string Error_Opening_Editor_Title {
            get { return ResourceManager.GetString("Error_Opening_Editor_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Error_Title {
            get { return ResourceManager.GetString("Error_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Finish.
        /// </summary>
        public static string Finish_Button {
            get { return ResourceManager.GetString("Finish_Button", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The help for this view is not installed..
        /// </summary>
        public static string Help_Not_Available {
            get { return ResourceManager.GetString("Help_Not_Available", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        public static string Help_Title {
            get { return ResourceManager.GetString("Help_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show help.
        /// </summary>
        public static string Help_ToolTip {
            get { return ResourceManager.GetString("Help_ToolTip", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter a whole number greater than 0..
        /// </summary>
        public static string Integer_Required_Message {
            get { return ResourceManager.GetString("Integer_Required_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading editor....
        /// </summary>
        public static string Loading_Editor_Message {
            get { return ResourceManager.GetString("Loading_Editor_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading....
        /// </summary>
        public static string Loading_Message {
            get { return ResourceManager.GetString("Loading_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Next &gt;.
        /// </summary>
        public static string Next_Button {
            get { return ResourceManager.GetString("Next_Button", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _No.
        /// </summary>
        public static string No_Button {
            get { return ResourceManager.GetString("No_Button", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string OK_Button {
            get { return ResourceManager.GetString("OK_Button", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Running the operation....
        /// </summary>
        public static string Operation_Progress_Message {
            get { return ResourceManager.GetString("Operation_Progress_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pending....
        /// </summary>
        public static string Pending_Children {
            get { return ResourceManager.GetString("Pending_Children", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to There was a problem building the project &apos;{0}&apos;..
        /// </summary>
        public static string Problem_Building_Projects {
            get { return ResourceManager.GetString("Problem_Building_Projects", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save failed.
        /// </summary>
        public static string Save_Failed_Title {
            get { return ResourceManager.GetString("Save_Failed_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Saving....
        /// </summary>
        public static string Saving_Progress_Message {
            get { return ResourceManager.GetString("Saving_Progress_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Saving &apos;{0}&apos;....
        /// </summary>
        public static string Saving_Title {
            get { return ResourceManager.GetString("Saving_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to An unexpected problem occurred..
        /// </summary>
        public static string UNEXPECTED_PROBLEM_WIZARD {
            get { return ResourceManager.GetString("UNEXPECTED_PROBLEM_WIZARD", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Yes.
        /// </summary>
        public static string Yes_Button {
            get { return ResourceManager.GetString("Yes_Button", resourceCulture); }
        }
    }
}
