using System.Windows;



namespace com.ibm.team.foundation.ui.editors {
	/// <summary> Creates the RtcEditViewController for an editor document.
	/// </summary>
    public interface IRtcEditViewControllerFactory {
        /// <summary>
        /// The returned controller drives Save, Refresh and dirty tracking for the document named
        /// by uniqueFileName and uniqueDocumentId.
        /// </summary>
        RtcEditViewController CreateController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact);
    }
}
