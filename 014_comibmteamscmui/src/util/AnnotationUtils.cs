using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.annotations;
using com.ibm.team.scm.ui.resources;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace com.ibm.team.scm.ui.util
{
    /// <summary>
    /// Annotates a file: each line is marked with the change set that last changed it (its author,
    /// date, comment and reason), and a click on a mark selects the change set in the history view,
    /// which shows the file's history.
    /// </summary>
    internal class AnnotationUtils
    {
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static readonly AnnotationUtils Instance = new AnnotationUtils();

        private AnnotationUtils()
        {
        }

        /// <summary>
        /// The local file to annotate: for a remote file, its state's content fetched from the
        /// repository; else the file where the sandbox has it loaded.
        /// </summary>
        public static string GetFilePath(ITeamRepository repository, FileItemWrapper wrapper, IProgressMonitor monitor, bool isRemoteFile)
        {
            FilesystemClient client = FilesystemClient.DefaultInstance;
            if (isRemoteFile)
            {
                return client.GetRemoteFile(repository, wrapper.WorkspaceId, wrapper.ComponentId, wrapper.FileItemId, wrapper.FileItemStateId, wrapper.Name, monitor);
            }
            string copyFileArea = SyncCache.Instance.GetCopyFileArea();
            if (String.IsNullOrEmpty(copyFileArea))
            {
                return null;
            }
            string relativePath = wrapper.RelativePath ?? client.FindShareableInSandbox(copyFileArea, wrapper.RepositoryURL, wrapper.WorkspaceId,
                wrapper.ComponentId, wrapper.FileItemId, "file", monitor);
            return relativePath == null ? null : client.GetOSPath(copyFileArea, relativePath, monitor);
        }

        /// <summary>
        /// The annotation of each line as the annotation service reads it, eight entries a line: line
        /// number, author, change set id, date, reason, comment, the date in milliseconds since
        /// 1970, and a spare one. A line that no change set is known for has no change set id.
        /// </summary>
        internal static IList<string> ToAnnotationLines(IEnumerable<LineBlameDTO> lines)
        {
            List<string> result = new List<string>();
            foreach (LineBlameDTO line in lines)
            {
                DateTime date = EPOCH.AddMilliseconds(line.Date).ToLocalTime();
                result.Add(line.LineNumber.ToString(CultureInfo.InvariantCulture));
                result.Add(line.AuthorName);
                result.Add(String.IsNullOrEmpty(line.ChangeSetItemId) ? null : line.ChangeSetItemId);
                result.Add(date.ToString("g", CultureInfo.CurrentCulture));
                result.Add(line.Reason ?? String.Empty);
                result.Add(line.Comment ?? String.Empty);
                result.Add(line.Date.ToString(CultureInfo.InvariantCulture));
                result.Add(null);
            }
            return result;
        }

        /// <summary>
        /// The annotation of each line of the file's state, from the repository.
        /// </summary>
        internal static IList<string> GetAnnotationLines(ITeamRepository repository, FileItemWrapper wrapper, IProgressMonitor monitor)
        {
            LineBlameDTO[] lines = FilesystemClient.DefaultInstance.GetBlame(repository, wrapper.WorkspaceId, wrapper.ComponentId,
                wrapper.FileItemId, wrapper.FileItemStateId, monitor);
            return ToAnnotationLines(lines);
        }

        /// <summary>
        /// Reads the annotation in the background, then opens the file, marks its lines, and runs
        /// the history command, if any.
        /// </summary>
        public void BeginAnnotate(DependencyObject parent, FileItemWrapper wrapper, string filePath, bool isRemoteFile, CommandHandler historyCommand)
        {
            ParmsAnnotation parms = new ParmsAnnotation()
            {
                Repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wrapper.RepositoryURL),
                FilePath = filePath,
                Wrapper = wrapper,
                IsRemoteFile = isRemoteFile,
                Parent = parent,
                Command = historyCommand
            };
            OperationRunner<ParmsAnnotation, IList<string>> runner = new OperationRunner<ParmsAnnotation, IList<string>>(
                new ProgressMonitorDialog(parent, ScmUIResources.Annotating_File));
            runner.Run(delegate(ParmsAnnotation p, IProgressMonitor monitor)
            {
                return GetAnnotationLines(p.Repository, p.Wrapper, monitor);
            }, parms, AnnotationRead);
        }

        private void AnnotationRead(ParmsAnnotation parms, IList<string> lines, bool cancelled, Exception error)
        {
            if (cancelled)
            {
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(parms.Parent, ScmUIResources.Annotate_Title, ScmUIResources.AnnotateCmd_ServiceError, error);
                return;
            }
            try
            {
                IVsUIHierarchy hierarchy;
                uint itemId;
                IVsWindowFrame frame;
                IVsTextView textView;
                VsShellUtilities.OpenDocument(JazzSccProvider.Instance, parms.FilePath, Guid.Empty, out hierarchy, out itemId, out frame, out textView);
                IAnnotationServiceProvider annotationService = Package.GetGlobalService(typeof(IAnnotationServiceProvider)) as IAnnotationServiceProvider;
                if (annotationService == null)
                {
                    MessageDialog.Error(ScmUIResources.Annotate_Title, ScmUIResources.Annotation_Error);
                    return;
                }
                annotationService.AnnotateFile(textView, frame, lines, new HistoryItemHighlighter(parms.Wrapper));
                if (parms.Command != null)
                {
                    parms.Command.ExecuteCommandExplicitly(null);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(parms.Parent, ScmUIResources.Annotate_Title, ScmUIResources.Annotation_Error, e);
            }
        }
    }
}
