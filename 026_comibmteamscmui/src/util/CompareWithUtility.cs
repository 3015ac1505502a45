/*
 * Opens a change-comparison view for one local file, either against its previous version or
 * against a remote file the user picks. Each public entry point resolves the sandbox from the file
 * path if none is given, then runs a login operation whose ThreadStart runs the matching PostLogin
 * method. That method fetches the file's resource properties in an OperationRunner with a progress
 * dialog. Its completion callback handles cancellation and errors, checks that the file is shared,
 * logs in to the owning repository and only then starts the compare. All failures after the
 * property fetch are traced, not rethrown.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.exceptions;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.resources;
using System.Windows.Media;
using com.ibm.team.scm.ui.wizards.remotefileselectionwizard;

namespace com.ibm.team.scm.ui.util
{
    #region "Classes"

    //To compare resource file with previous version
    public class CompareWithUtility
    {
        //To compare a file with its previous version
        public static void Compare(String currentFile)
        {
            // Resolves the sandbox that holds the file from its path and then takes the same route
            // as the two-argument overload.
            FilesystemClient client = FilesystemClient.DefaultInstance;
            String sandbox = client.GetCopyFileArea(currentFile);      
            Compare(sandbox, currentFile);
        }

        public static void Compare(String sandbox, String currentFile)
        {
            List<String> paths = new List<string>();
            paths.Add(currentFile);
            // The single-element path array names the file the login operation works on; the
            // compare itself runs only through the ThreadStart passed here.
            FilesystemUtil.DoLoginOperation(sandbox, paths.ToArray(), SCMUILibraryResources.CompareWithPrevious,
                new ThreadStart(delegate
                {
                    ComparePostLogin(sandbox, currentFile);
                }), true);
        }

        private static void ComparePostLogin(String sandbox, String currentFile)
        {
            FilesystemClient client = FilesystemClient.DefaultInstance;
            //Get sandbox again in case previous op found an out of sync issue and a new WS was created
            if(String.IsNullOrEmpty(sandbox))sandbox = client.GetCopyFileArea(currentFile);
            // The dialog has no owner window and shows progress for the property fetch started by
            // the runner below.
            ProgressMonitorDialog pm = new ProgressMonitorDialog(null, SCMUILibraryResources.CompareWithPrevious);
            OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO> runner = new OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, ResourcePropertiesDTO>(pm);
            // The callback receives the properties; when an error was reported it is shown and
            // the callback ends there.
            runner.Run(FilesystemUtil.DoGetResourceProperties, new FilesystemUtil.GetResourcePropertiesArgs(sandbox, currentFile, true), delegate(FilesystemUtil.GetResourcePropertiesArgs args, ResourcePropertiesDTO properties, bool isCancelled, Exception error)
            {
                // Cancellation ends the callback silently, with no message.
                if (isCancelled)
                    return;
                if (error != null)
                {
                    // An out-of-sync workspace gets its own warning; every other failure goes to
                    // the generic handler with the resource-properties error text.
                    if (error is WorkspaceOutofSyncException)
                        FilesystemUtil.WarnOutOfSyncWorkspaces(error as WorkspaceOutofSyncException);
                    else
                        ExceptionHandler.Handle(SCMUILibraryResources.CompareWithPrevious, SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, error);
                    return;
                }
                // Check whether user has access to this file
                if (properties.PermissionsContext != null && !properties.PermissionsContext.Accessible)
                {
                    // A null PermissionsContext counts as accessible; only an explicit Accessible
                    // of false stops the compare, with this modal error dialog.
                    BasicMessageDialogWithDetails syncDialog = new BasicMessageDialogWithDetails(null, SCMUILibraryResources.CompareWithPrevious, new MessageDetails(SCMUILibraryResources.AccessPermission_CompareInaccessibleFile, MessageId.CRRTC8539E), System.Drawing.SystemIcons.Error, BasicMessageDialog.OK, MessageBoxResult.OK);
                    WPFUtil.ShowModalDialog(syncDialog);
                    return;
                }
                try
                {
                    // A file that is not shared gets no compare and no message. For a shared one,
                    // the repository URL comes from the share's repository id, and the compare
                    // starts only when login returns true.
                    if (properties.Shared)
                    {
                        // to ensure user is logged into the repository needed. Will wait
                        if (RepositoryUtil.Login(Dispatcher.CurrentDispatcher, FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId)))
                            FilesystemUtil.CompareWithProgress(sandbox, currentFile);
                    }
                       
                }
                catch (Exception e)
                {
                    // An exception from login or the compare is traced as a warning naming the
                    // file and is not shown to the user.
                    RTCTrace.Msg(TraceLevel.Warning, "Error comparing with previous, for file " + currentFile);
                    RTCTrace.Exception(e);
                }
            });
        }

        public static void CompareWithRemote(String currentFile)
        {
            FilesystemClient client = FilesystemClient.DefaultInstance;
            String sandbox = client.GetCopyFileArea(currentFile);
            CompareWithRemote(sandbox, currentFile);
        }

        public static void CompareWithRemote(String sandbox, String currentFile)
        {
            List<String> paths = new List<string>();
            paths.Add(currentFile);
            FilesystemUtil.DoLoginOperation(sandbox, paths.ToArray(), SCMUILibraryResources.CompareWithRemote,
                new ThreadStart(delegate
                {
                    CompareWithRemotePostLogin(sandbox, currentFile);
                }), true);
        }

        private static void CompareWithRemotePostLogin(String sandbox, String currentFile)
        {
            FilesystemClient fsclient = FilesystemClient.DefaultInstance;
            ResourcePropertyData propData = null;
            ProgressMonitorDialog pm = new ProgressMonitorDialog(null, SCMUILibraryResources.CompareWithPrevious);
            // The runner takes no input (null is passed below) and yields ResourcePropertyData
            // rather than the DTO used by the previous-version path.
            OperationRunner<Object, ResourcePropertyData> runner = new OperationRunner<Object, ResourcePropertyData>(pm);

            //Ensure the operation completes before proceeding with the rest of the UI logic.
            runner.IsBlocking = true;
            runner.Run((nullObject, monitor) =>
            {
                // Of the 100 units begun here, 30 are reported at once and 50 go to the
                // sub-monitor used by the property fetch. Done in the finally closes the monitor
                // whether the fetch returns or throws.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.PROPERTIES_PROGRESS, 100);
                try
                {
                    monitor.Worked(30);
                    return ResourcePropertyData.GetResourceProperties(currentFile, sandbox, true, new SubProgressMonitor(monitor, 50));
                }
                finally
                {
                    monitor.Done();
                }
            }
            , null, delegate(Object nulObject, ResourcePropertyData result, bool isCancelled, Exception error)
            {
                // Cancellation or a null result ends the callback without a message.
                if (isCancelled || result == null)
                    return;
                if (error != null)
                {
                    ExceptionHandler.Handle(SCMUILibraryResources.CompareWithRemote, SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, error);
                    return;
                }
                propData = result;

                try
                {
                    // Here the repository URI comes straight from the property data. After a
                    // successful login, the remote-file wizard opens with no parent window, with
                    // local compare on and with the original sandbox.
                    if (propData.IsShared)
                    {
                        // to ensure user is logged into the repository needed. Will wait
                        if (RepositoryUtil.Login(Dispatcher.CurrentDispatcher, propData.RepositoryURI))
                            CompareWithRemote(null, propData.RepositoryURI, propData.ComponentId, propData.ItemId, propData.StateId, currentFile, true, sandbox);
                    }
                }
                catch (Exception e)
                {
                    // Failures from login or from opening the wizard are only traced.
                    RTCTrace.Exception(e);
                }
            });
        }

        /// <summary>
        /// Opens the remote-file selection wizard for one item state, passing every id and the URI
        /// to the controller unchanged. Any exception from building or showing the wizard is traced
        /// and not passed to the caller.
        /// </summary>
        public static void CompareWithRemote(System.Windows.DependencyObject parent, String repositoryURI, String compId, String itemId, String stateId, String localFilePath, bool useLocalCompare, string sandbox)
        {
            try
            {
                SelectRemoteFileWizardController controller = new SelectRemoteFileWizardController(parent, repositoryURI, compId, itemId, stateId, localFilePath, useLocalCompare, sandbox);
                controller.Show();
            }
            catch (Exception e)
            {
                RTCTrace.Exception(e);
            }
        }

    }
    #endregion
}
