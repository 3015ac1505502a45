/*
 * Pairs a visibility key with the project area id it refers to. Both are fixed at construction,
 * while OptionalDeferToProjectAreaName can still be set afterwards.
 */
namespace com.ibm.team.scm.common
{
    public class SourceArtifactVisibility
    {
       
        public string Visibility
        {
            get;
            private set;
        }
        public string ProjectAreaIdForVisibility
        {
            get;
            private set;
        }
        public string OptionalDeferToProjectAreaName
        {
            get;
            set;
        }
        public SourceArtifactVisibility(string visibility, string projectAreaVisibillity)
        {
            this.Visibility = visibility;
            this.ProjectAreaIdForVisibility = projectAreaVisibillity;
        }
    }
}
