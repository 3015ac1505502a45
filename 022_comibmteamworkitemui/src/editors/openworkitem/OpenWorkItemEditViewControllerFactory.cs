/*
 * Creates controllers for the standard work item editor, through one shared factory instance that
 * is created lazily. The factory keeps no editor state, so each editor gets its own new
 * controller.
 */
using System;
using System.Windows;
using com.ibm.team.foundation.ui.editors;

namespace com.ibm.team.workitem.ui.editors.openworkitem
{
    public class OpenWorkItemEditViewControllerFactory : IRtcEditViewControllerFactory
    {
        private static OpenWorkItemEditViewControllerFactory instance;
        private static Object lockClass = new Object();

        public static OpenWorkItemEditViewControllerFactory DefaultInstance
        {
            get
            {
                // The check and the creation run inside the lock, so threads that race on the
                // first read still get the same instance.
                lock (lockClass)
                {
                    if (instance == null)
                    {
                        instance = new OpenWorkItemEditViewControllerFactory();
                    }
                }
                return instance;
            }
        }

        /**
          * @see com.ibm.team.foundation.ui.editors.IRtcEditViewControllerFactory#CreateController(System.Windows.DependencyObject, System.String, uint, boolean)
          */
        public RtcEditViewController CreateController(DependencyObject parent, String uniqueFileName, uint uniqueDocumentId, bool newArtifact)
        {
            return new OpenWorkItemEditViewController(parent, uniqueFileName, uniqueDocumentId, newArtifact);
        }
    }
}
