using System.Linq;

namespace com.ibm.team.workitem.ui.editors.utils
{
    /// <summary>
    /// Structure of returned data from OSLC discovery service
    /// </summary>
    public class OSLCLinkReturnParams
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="url">URL of an OSLC creation factory</param>
        /// <param name="label">The label returned from the OSLC discovery service for this OSLC creation factory</param>
        public OSLCLinkReturnParams(string url, string label)
        {
            // Both values are stored as given; nulls are not checked here.
            Url = url;
            Label = label;
        }

        /// <summary>
        /// URL of an OSLC creation factory
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// The label returned from the OSLC discovery service for this OSLC creation factory
        /// </summary>
        public string Label { get; set; }
    }
}
