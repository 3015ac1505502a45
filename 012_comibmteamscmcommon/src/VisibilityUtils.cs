/*
 * Turns a visibility key into its display text from ScmCommonResources. The working copies call it
 * whenever their visibility is assigned.
 */
using com.ibm.team.scm.common.resources;
using System;

namespace com.ibm.team.scm.common
{
    public class VisibilityUtils
    {
        /// <summary>
        /// Compares the key with case-sensitive ordinal equality against the five VisibilityData
        /// keys. For example, "team_area_private_scope" maps to TEAM_AREA_PRIVATE_SCOPE. Unknown
        /// keys return null. The argument must not be null, since Equals is called on it.
        /// </summary>
        public static string GetDisplayStringForVisibility(string visibility)
        {
            if (visibility.Equals(VisibilityData.PRIVATE_SCOPE))
            {
                return ScmCommonResources.PRIVATE_SCOPE;
            }
            if (visibility.Equals(VisibilityData.PUBLIC_SCOPE))
            {
                return ScmCommonResources.PUBLIC_SCOPE;
            }
            if (visibility.Equals(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE))
            {
                return ScmCommonResources.TEAM_AREA_PRIVATE_SCOPE;
            }
            if (visibility.Equals(VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE))
            {
                return ScmCommonResources.SCOPED_SCOPE;
            }
            if (visibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE))
            {
                return ScmCommonResources.PROJECT_SCOPE;
            }
            return null;
        }
    }
}
