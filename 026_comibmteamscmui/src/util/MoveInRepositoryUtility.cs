/*
 * Starts moving a shared sandbox resource to a component in the repository. It looks up the
 * resource's properties through an OperationRunner under a progress dialog and continues in the
 * completion callback. A cancelled lookup ends quietly, and a failed one is reported. For a shared
 * resource, the callback logs in to the share's repository and opens a component picker seeded
 * with the share's repository, context and component. The chosen component and the properties are
 * then handed to MoveInRepositoryHandler.
 */
using System;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.wizards.newrepositoryworkspace;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;

namespace com.ibm.team.scm.ui.util
{
    public class MoveInRepositoryUtility
   {
         public static void MoveResourcesInRepository(string sandbox, string sharedir)
        {
 
            FilesystemClient client = FilesystemClient.DefaultInstance;
 
            // The progress dialog is created with no owner window.
            ProgressMonitorDialog runner =new ProgressMonitorDialog(null, SCMUILibraryResources.MOVE_IN_REPOSITORY); 
             OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO> r = new OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO>(runner);
             // The callback gets the arguments, the result, a cancelled flag and any error.
             // Cancellation is checked first, so a cancelled run returns without reporting an
             // error.
             r.Run(FilesystemUtil.DoGetResourceProperties, new FilesystemUtil.GetResourcePropertiesArgs(sandbox, sharedir),
             delegate(FilesystemUtil.GetResourcePropertiesArgs args, ResourcePropertiesDTO props, bool isCancelled, System.Exception error)
             {
                 if (isCancelled)
                 {
                     return;
                 }

                 if (error != null)
                 {
                     com.ibm.team.foundation.ui.ExceptionHandler.Handle(SCMUILibraryResources.MOVE_IN_REPOSITORY, SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, error);
                     return;
                 }
                 // A resource that is not shared ends the flow with no message.
                 if (props.Shared)
                 {
                     String repositoryURI = props.Share.RepositoryURL;
                     String contextId = props.Share.ContextItemId;
                     String componentId = props.Share.ComponentItemId;

                     // Logs in on the current thread's dispatcher. A failed login ends the flow
                     // silently.
                     bool success = RepositoryUtil.Login(System.Windows.Threading.Dispatcher.CurrentDispatcher, repositoryURI);

                     if (success)
                     {

                         ComponentPicker dialog = new ComponentPicker(repositoryURI, contextId, componentId);
                         bool? ok = dialog.ShowModalDialog();

                         // Only an explicit OK continues; false or a null result leaves the
                         // resource unmoved.
                         if (ok.GetValueOrDefault() && ok.HasValue)
                         {
                             Component comp = dialog.Selection;

                             // The handler receives the full resource properties along with the
                             // chosen component.
                             MoveInRepositoryHandler handler = new MoveInRepositoryHandler(props, comp);
                             handler.Execute();
                         }
                     }


                 }
                 return;
             }
             );

             return;
         }
  }
}
