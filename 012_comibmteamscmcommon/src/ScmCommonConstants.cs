/*
 * Exposes localized strings from the ScmCommonResources resource class as static fields, plus
 * three fixed values for a compare-properties choice.
 */
using System;
namespace com.ibm.team.scm.common
{
	public class ScmCommonConstants
	{
        /// <summary>
        /// Filled once when the class is first used, so each field keeps whatever the resource
        /// class returned at that moment.
        /// </summary>
        public static String AnnotationMarkerDescription = com.ibm.team.scm.common.resources.ScmCommonResources.AnnotationMarkerDescription;
        public static String AnnotationMarkerName = com.ibm.team.scm.common.resources.ScmCommonResources.AnnotationMarkerName;
        public static String Command_HighlightChangeSet = com.ibm.team.scm.common.resources.ScmCommonResources.Command_HighlightChangeSet;
        public static String ErrorMarkerAttributeLanguageService = com.ibm.team.scm.common.resources.ScmCommonResources.ErrorMarkerAttributeLanguageService;
        public static String Tooltip_Author = com.ibm.team.scm.common.resources.ScmCommonResources.Tooltip_Author;
        public static String Tooltip_Comment = com.ibm.team.scm.common.resources.ScmCommonResources.Tooltip_Comment;
        public static String Tooltip_Date = com.ibm.team.scm.common.resources.ScmCommonResources.Tooltip_Date;
        public static String Tooltip_NoComment = com.ibm.team.scm.common.resources.ScmCommonResources.Tooltip_NoComment;
        public static String Tooltip_Pending = com.ibm.team.scm.common.resources.ScmCommonResources.Tooltip_Pending;
        public static String Tooltip_Reason = com.ibm.team.scm.common.resources.ScmCommonResources.Tooltip_Reason;
        public static String Tooltip_Workitem = com.ibm.team.scm.common.resources.ScmCommonResources.Tooltip_Workitem;

		/// <summary>
		/// Literal constants rather than resources, so these values stay the same in every
		/// language.
		/// </summary>
		public const string COMPARE_PROPERTIES_ALWAYS = "always";
		public const string COMPARE_PROPERTIES_NEVER = "never";
		public const string COMPARE_PROPERTIES_PROMPT = "prompt";
	}
}
