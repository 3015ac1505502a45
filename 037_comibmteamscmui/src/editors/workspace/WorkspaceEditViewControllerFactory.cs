/*
 * Hands out one shared factory, created on first read of DefaultInstance, and builds a new
 * WorkspaceEditViewController on each CreateController call from the parent, file name, document
 * id and new-artifact flag it is given.
 */
using System.Windows;

using com.ibm.team.foundation.ui.editors;

namespace com.ibm.team.scm.ui.editors.workspace
{
	internal class WorkspaceEditViewControllerFactory : IRtcEditViewControllerFactory {
		// Lazy-initialized singleton instance:
		private static WorkspaceEditViewControllerFactory instance;

		private static object lockClass = new object();

		public static WorkspaceEditViewControllerFactory DefaultInstance{
			get{
				// The null check and the creation both sit inside the lock, so concurrent first
				// reads still create only one instance.
				lock(lockClass){
					if (instance == null) {
						instance = new WorkspaceEditViewControllerFactory();
					}
				}

				return instance;
			}
		}

		public RtcEditViewController CreateController(DependencyObject parent, string uniqueFileName, uint documentId, bool newArtifact) {
			WorkspaceEditViewController controller = new WorkspaceEditViewController(parent, uniqueFileName, documentId, newArtifact);

			return controller;
		}
	}
}
