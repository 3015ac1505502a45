using System.Windows.Media;
using com.ibm.team.scm.common;

namespace com.ibm.team.foundation.annotation
{
    /// <summary>
    /// One run of consecutive lines from the same change set, with its colour and tooltip.
    /// </summary>
    class MarkerHelperObject : IMarkerElement
    {
        public int BeginLine { get; set;}
        /// <summary>
        /// EndLine is one past the last line of the run.
        /// </summary>
        public int EndLine { get; set;}
        // Color of the marker
        public Color MarkerColor { get; set; }
        // Identifier of the change set
        public string ChangeSetId { get; set; }
        // Detailed change set information
        public string Tooltip { get; set; }
        // handle to call back into core
        public IMarkerClickCallbackHandler CallbackHandler { get; set; }

        public string GetElementId()
        {
            // The change set id identifies the element; runs of the same set share it.
            return this.ChangeSetId;
        }
    }
}
