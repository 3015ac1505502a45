/*
 * Holds a component's visibility and its project area's visibility as strings set once here, also
 * handing both to the base constructor.
 */
using System;

namespace com.ibm.team.scm.common {
    public class ComponentVisibility : SourceArtifactVisibility {
        public String Visibility { get; private set; }
        public String ProjectAreaVisibility { get; private set; }
        /// <summary>
        /// Both arguments are stored as given, without checks, so null or empty strings pass
        /// through unchanged.
        /// </summary>
        public ComponentVisibility(String visibility, String projectAreaVisibillity) : base(visibility, projectAreaVisibillity) {
            Visibility = visibility;
            ProjectAreaVisibility = projectAreaVisibillity;
        }
    }
}
