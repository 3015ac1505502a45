/*
 * Exposes texts of the library's resources as static properties that other source control parts
 * read. Each getter fetches its text on every read, so it follows the resource class's Culture at
 * that moment. Most properties use the generated typed resource properties; the two that have none
 * go through Text with a key.
 */
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// The texts of this library that the other source control parts show too.
    /// </summary>
    public static class ScmUILibraryCommonMessages
    {
        public static string CompareWithLocal { get { return SCMUILibraryResources.CompareWithLocal; } }
        public static string CompareWithOther { get { return SCMUILibraryResources.CompareWithOther; } }
        public static string CompareWithPrevious { get { return SCMUILibraryResources.CompareWithPrevious; } }
        public static string DefaultEditorNotFound { get { return SCMUILibraryResources.DefaultEditorNotFound; } }
        public static string DELIVER_FILES { get { return SCMUILibraryResources.Deliver_Files; } }
        public static string Deliver_More_Than_Selected_Warning { get { return SCMUILibraryResources.Deliver_More_Than_Selected_Warning; } }
        public static string DELIVER_NOFLOWTARGET_MessageId { get { return SCMUILibraryResources.DELIVER_NOFLOWTARGET_MessageId; } }
        public static string DELIVER_NOFLOWTARGET_USERACTION { get { return SCMUILibraryResources.DELIVER_NOFLOWTARGET_UserAction; } }
        public static string DELIVER_NOFLOWTARGET_USEREXPLANATION { get { return SCMUILibraryResources.DELIVER_NOFLOWTARGET_UserExplanation; } }
        /// <summary>
        /// Looked up by key, so the string must match the resource name exactly; a key missing from
        /// the resources gives null rather than an error.
        /// </summary>
        public static string DELIVER_NOFLOWTARGET_USERMSG { get { return Text("DELIVER_NOFLOWTARGET_USERMSG"); } }
        public static string DELIVER_TITLE { get { return SCMUILibraryResources.DELIVER_TITLE; } }
        public static string ERROR_GETTING_CHANGESETINFO { get { return Text("ERROR_GETTING_CHANGESETINFO"); } }
        public static string GenericErrorOpeningFile { get { return SCMUILibraryResources.GenericErrorOpeningFile; } }
        public static string OpenFile { get { return SCMUILibraryResources.OpenFile; } }
        public static string OpeningRemoteFile { get { return SCMUILibraryResources.OpeningRemoteFile; } }

        /// <summary>
        /// Uses the same resource manager and culture as the typed properties, so both kinds of
        /// lookup yield the same language.
        /// </summary>
        private static string Text(string key)
        {
            return SCMUILibraryResources.ResourceManager.GetString(key, SCMUILibraryResources.Culture);
        }
    }
}
