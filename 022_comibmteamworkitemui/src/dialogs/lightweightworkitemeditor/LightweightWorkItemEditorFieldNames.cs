/*
 * Holds one settable string per field of the lightweight work item editor, from summary through
 * discussion, with no logic or checks.
 */
namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor
{
    public class LightweightWorkItemEditorFieldNames
    {
        public string summary {get; set;}
        public string details {get; set;}
        public string workItemType {get; set;}
        /// <summary>
        /// Same string that Severity passes to Literal as its attribute name.
        /// </summary>
        public string internalSeverity {get; set;}
        public string foundIn {get; set;}
        public string category {get; set;}
        public string tags {get; set;}
        public string owner {get; set;}
        public string internalPriority {get; set;}
        public string target {get; set;}
        public string duration {get; set;}
        public string correctedEstimate { get; set; }
        public string timeSpent { get; set; }
        public string description {get; set;}
        public string discussion { get; set; }
     
        /// <summary>
        /// Assigns nothing, so every property stays null until it is set.
        /// </summary>
        public LightweightWorkItemEditorFieldNames()
	    {

	    }
    }
}
