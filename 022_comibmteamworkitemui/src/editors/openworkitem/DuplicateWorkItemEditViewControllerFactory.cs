/*
 * Creates controllers that open a work item as a copy of another one, through one shared factory
 * instance that is created lazily. Each controller it returns still needs its source wrapper and
 * attribute list set before its fetch runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.workitem.ui.editors;

namespace com.ibm.team.workitem.ui.editors.openworkitem
{
  class DuplicateWorkItemEditViewControllerFactory : IRtcEditViewControllerFactory
  {
    private static DuplicateWorkItemEditViewControllerFactory _instance;

    private static readonly object LockClass = new Object();

    public static DuplicateWorkItemEditViewControllerFactory DefaultInstance
    {
        get
        {
            // The lock makes sure only one instance is created, even when several threads read
            // this property for the first time at once.
            lock (LockClass)
            {
                if (_instance == null)
                {
                    _instance = new DuplicateWorkItemEditViewControllerFactory();
                }
            }
            return _instance;
        }
    }

    public RtcEditViewController CreateController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId,
      bool newArtifact)
    {
      // Every call returns a new controller, so no editor state is shared between the editors.
      DuplicateWorkItemEditViewController controller = new DuplicateWorkItemEditViewController(parent, uniqueFileName,
        uniqueDocumentId, newArtifact);
      return controller;
    }
  }
}
