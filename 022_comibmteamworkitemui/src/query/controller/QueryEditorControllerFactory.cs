/*
 * Supplies the query editor to the editor framework: a single lazily created factory instance that
 * builds a new QueryEditorController for each request.
 */
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.editors;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace com.ibm.team.workitem.ui.query.controller
{
    /// <summary>
    /// Defines the IRtcEditViewControllerFactory for WorkItem query editor
    /// </summary>
    public class QueryEditorControllerFactory : IRtcEditViewControllerFactory
    {      
        private static readonly object LockClass = new object();
        private static QueryEditorControllerFactory _instance;

        /// <summary>
        /// The lock makes the null check and creation atomic, so concurrent first calls still share
        /// a single instance.
        /// </summary>
        public static QueryEditorControllerFactory DefaultInstance {
            get
            {
                lock (LockClass)
                {
                    if (_instance == null) _instance = new QueryEditorControllerFactory();
                }
                return _instance;
            }
         }

        //Implementation of IRtcEditViewControllerFactory interface
        public RtcEditViewController CreateController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact)
        {
            // Each call makes a fresh controller; controllers are not shared between documents.
            return new QueryEditorController(parent, uniqueFileName, uniqueDocumentId,newArtifact);
        }
    }
}
