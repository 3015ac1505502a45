using com.ibm.team.workitem.common.wrapper;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.wrappers
{
    //this class wraps the uri corresponding to the work item info
    public class WorkItemDisplayWrapper : WorkItemWrapper
    {
        //to be shown on the GUI
        private string summary;

        /// <summary>
        /// The summary is only for display and is stored beside the base wrapper's repository URL,
        /// item id and numeric id.
        /// </summary>
        public WorkItemDisplayWrapper(string repositoryUrl, string itemId, string summary, int id)
            : base(repositoryUrl, itemId, id)
        {
            this.summary = summary;
        }

        /// <summary>
        /// The icon is optional; it stays null until a caller assigns one.
        /// </summary>
        public Image Icon
        {
            get;
            set;
        }

        public string Summary
        {
            get
            {
                return summary;
            }
            set
            {
                this.summary = value;
            }
        }
    }
}
