using System;
using com.ibm.team.scm;

namespace com.ibm.team.scm.ui.wizards.changeflowtarget
{
    /// <summary>
    /// A workspace or stream as the flow target pickers list it, matched against the search
    /// text by its name or its owner's name.
    /// </summary>
    public class WorkspaceViewModel
    {
        public WorkspaceViewModel(Workspace workspace)
        {
            Workspace = workspace;
        }

        public Workspace Workspace { get; private set; }

        public string Name
        {
            get { return Workspace.Name; }
        }

        /// <summary>The name of the owner, when it is known.</summary>
        public string OwnerName { get; set; }

        public bool NameContainsText(string text)
        {
            return Contains(Name, text);
        }

        public bool OwnerContainsText(string text)
        {
            return Contains(OwnerName, text);
        }

        private static bool Contains(string value, string text)
        {
            return value != null && value.IndexOf(text ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
