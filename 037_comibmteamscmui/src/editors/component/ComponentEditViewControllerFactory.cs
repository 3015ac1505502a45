/*
 * Hands the editor manager a new component edit view controller for each document it opens,
 * passing the parent, file name, document id and new-artifact flag straight through.
 */
using System.Windows;
using com.ibm.team.foundation.ui.editors;

namespace com.ibm.team.scm.ui.editors.component
{
    /// <summary>
    /// Makes the component editor's controller for the editor manager.
    /// </summary>
    internal class ComponentEditViewControllerFactory : IRtcEditViewControllerFactory
    {
        /// <summary>
        /// One shared instance serves every request; the factory keeps no state.
        /// </summary>
        public static readonly ComponentEditViewControllerFactory DefaultInstance = new ComponentEditViewControllerFactory();

        public RtcEditViewController CreateController(DependencyObject parent, string uniqueFileName, uint documentId, bool newArtifact)
        {
            return new ComponentEditViewController(parent, uniqueFileName, documentId, newArtifact);
        }
    }
}
