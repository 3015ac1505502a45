using com.ibm.team.foundation.ui.resources;

namespace com.ibm.team.foundation.ui.util
{
    /// <summary>
    /// Texts that many parts show.
    /// </summary>
    public static class CommonMessages
    {
        public static string CANCEL_BUTTON_NAME { get { return UiUtilsResources.Cancel_Button; } }

        public static string ERROR_TITLE { get { return UiUtilsResources.Error_Title; } }

        public static string ERROR_EXECUTING_OPERATION_MESSAGE { get { return UiUtilsResources.Error_Executing_Operation_Message; } }

        public static string OPERATION_PROGRESS_MESSAGE { get { return UiUtilsResources.Operation_Progress_Message; } }

        public static string LOADING_MESSAGE { get { return UiUtilsResources.Loading_Message; } }

        /// <summary>
        /// {0} is the name of what is saved.
        /// </summary>
        public static string Saving_Message { get { return UiUtilsResources.Saving_Title; } }

        public static string SavingProgressMsg { get { return UiUtilsResources.Saving_Progress_Message; } }

        /// <summary>
        /// {0} is the name of the project.
        /// </summary>
        public static string ProblemBuildingProjects { get { return UiUtilsResources.Problem_Building_Projects; } }
    }
}
