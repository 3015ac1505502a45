using System.Collections.Generic;
using com.ibm.team.workitem.ui.editors.tabcontrols;

namespace com.ibm.team.workitem.ui.editors.openworkitem
{
    /// <summary>
    /// The header of the work item editor (type, id, summary, state and its actions): laid out
    /// from the editor presentation's header like a tab, and saved with the tabs. A state change
    /// chosen in it is saved as the state transition ("internalState").
    /// </summary>
    public class WorkItemCaptionControl : CustomTab
    {
        private const string STATE_ATTRIBUTE = "internalState";

        public WorkItemCaptionControl(OpenWorkItemEditViewController controller)
            : base(controller, string.Empty)
        {
        }

        /// <summary>Whether a state (transition) was chosen in the header since the last save.</summary>
        public bool IsStateChanged
        {
            get
            {
                Dictionary<string, string> data;
                return GetSaveAttributeData(out data) && data.ContainsKey(STATE_ATTRIBUTE);
            }
        }
    }
}
