/*
 * Carries a chosen visibility key, a project area scope and name, and a list of project areas in
 * scope, with no validation on any of them. The static fields define the five visibility keys that
 * VisibilityUtils and StreamWorkingCopy compare against using exact string equality.
 */
using com.ibm.team.process.common;
using com.ibm.team.scm.common.resources;
using System.Collections.Generic;

namespace com.ibm.team.scm.common
{
    public class VisibilityData
    {
        private string visibility;
        private string projectAreaScope;
        public string projectAreaName;
        public static string PUBLIC_SCOPE = "public_scope";
        public static string PRIVATE_SCOPE = "private_scope";
        public static string CONTRIBUTOR_OWNED_PROJECT_SCOPE = "contributor_deferring_scope";
        public static string PROCESS_AREA_OWNED_PROJECT_SCOPE =  "process_area_scope";
        public static string TEAM_AREA_OWNED_PRIVATE_SCOPE = "team_area_private_scope";
        public string Visibility
        {
            get
            {
                return visibility;
            }
            set
            {
                visibility = value;
            }
        }

        /// <summary>
        /// This list is created once and has no setter, so callers fill and clear this same
        /// instance.
        /// </summary>
        private List<ProjectAreaWorkingCopy> projectAreasInScope = new List<ProjectAreaWorkingCopy>();
        public List<ProjectAreaWorkingCopy> ProjectAreasInScope
        {
            get { return projectAreasInScope; }
        }

        public string ProjectAreaScope
        {
            get
            {
                return projectAreaScope;
            }
            set
            {
                projectAreaScope = value;
            }
        }

        /// <summary>
        /// Backed by the public projectAreaName field, so the field and this property read and
        /// write the same value.
        /// </summary>
        public string ProjectAreaName
        {
            get { return projectAreaName; }
            set { projectAreaName = value; }
        }

    }
}
