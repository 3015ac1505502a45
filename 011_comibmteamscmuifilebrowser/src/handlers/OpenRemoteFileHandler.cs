/*
 * Fetches one file state from a repository workspace to a local location, with progress reporting
 * and cancellation checks, and reports how that went in a dialog. OpenRemoteFile passes its result
 * back by replacing arg.fileName with the location the filesystem client returns. RunCompleted
 * takes the cancel flag and error of such a run and picks which message, if any, to show.
 */
using System;
using System.Diagnostics;

using System.ComponentModel;

using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.scm.ui.filebrowser.handlers {

    class OpenRemoteFileHandler
    {
        /// <summary>
        /// Returns null on every path, so callers must read arg.fileName instead. Without a
        /// workspaceID nothing is fetched and fileName keeps its old value.
        /// </summary>
        public static Object OpenRemoteFile(Arguments arg, IProgressMonitor monitor)
        {
            if (arg.workspaceID == null)
            {
                return null;
            }
            // The monitor is replaced by the one BeginWork returns; the finally block calls Done
            // on it whether the fetch succeeds or throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, RepositoryBrowserResourceProvider.OpeningRemoteFile, 2);
            try
            {
                FilesystemClient fsClient = FilesystemClient.DefaultInstance;
                string repositoryURL = arg.repositoryURL;
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);
                monitor.Worked(1);

                // Cancellation is checked both before and after the download.
                ProgressMonitorUtil.CheckCancel(monitor);

                String loc = fsClient.GetRemoteFile(repository, arg.workspaceID, arg.componentID, arg.fileItemID, arg.stateID, arg.fileName, new SubProgressMonitor(monitor, 2));

                ProgressMonitorUtil.CheckCancel(monitor);

                arg.fileName = loc;

            }
            catch (Win32Exception e)
            {
                // A Win32Exception is turned into DefaultEditorNotFoundException so RunCompleted
                // can show an info message rather than the generic error.
                RTCTrace.Msg(TraceLevel.Warning, "Failed to open remote file:" + e.ToString());
                throw new DefaultEditorNotFoundException();
            }
            finally
            {
                monitor.Done();
            }
            return null;
        }

        public static void RunCompleted(Arguments arg, object result, bool cancelled, Exception error)
        {
            // A cancelled run shows nothing; with no error nothing is shown either.
            if (cancelled)
            {
                return;
            }
            if (error is DefaultEditorNotFoundException)
            {
                MessageDialog.Info(RepositoryBrowserResourceProvider.CompareEditor, RepositoryBrowserResourceProvider.DefaultEditorNotFound);
            }
            else if (error != null)
            {
                com.ibm.team.foundation.ui.ExceptionHandler.Handle(RepositoryBrowserResourceProvider.CompareEditor, RepositoryBrowserResourceProvider.GenericErrorOpeningFile, error);
            }
        }
    }

    public class LocalFileNotFoundException : Exception
    {
        public LocalFileNotFoundException()
            : base()
        {
        }
    }

    public class DefaultEditorNotFoundException : Exception
    {
        public DefaultEditorNotFoundException()
            : base()
        { }
    }
}
