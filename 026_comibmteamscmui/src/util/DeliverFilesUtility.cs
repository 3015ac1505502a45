using System;
using System.Collections.Generic;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.ui.operationparms;

namespace com.ibm.team.scm.ui.util
{
    /// <summary>
    /// The outgoing change sets that hold the chosen files, and whether they change more files
    /// than were chosen.
    /// </summary>
    public class DeliverData
    {
        public OutgoingFileSyncInformation[] outgoingChangeSetInformation;
        public bool AffectsMoreThanInput;
    }

    /// <summary>
    /// Works out what delivering a sandbox's chosen files takes, as AcceptFilesUtility does for
    /// accepting them.
    /// </summary>
    public class DeliverFilesUtility
    {
        /// <summary>
        /// The outgoing change sets that change one of the versionables. The extra-files check runs
        /// only when the options warn for extra files.
        /// </summary>
        public static DeliverData PreDeliverChanges(string sandbox, string[] versionables, DeliverScmPreferences options, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibraryCommonMessages.DELIVER_FILES, 100);
                string[] versionableIds = FilesystemUtil.GetVersionableIds(new SubProgressMonitor(monitor, 30), versionables, sandbox);
                OutgoingFileSyncInformation[] outgoing;
                SyncCache.Instance.GetChangesetDataForOutgoingFiles(versionableIds, out outgoing, new SubProgressMonitor(monitor, 60));
                DeliverData data = new DeliverData { outgoingChangeSetInformation = outgoing ?? new OutgoingFileSyncInformation[0] };
                data.AffectsMoreThanInput = options != null && options.WarnForExtraFiles
                    && DoOutgoingChangeSetsHaveMoreVersionableIds(data.outgoingChangeSetInformation, versionableIds);
                return data;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// True when one of the change sets changes a versionable that is not among the ids.
        /// </summary>
        public static bool DoOutgoingChangeSetsHaveMoreVersionableIds(OutgoingFileSyncInformation[] outgoing, string[] versionableIds)
        {
            HashSet<string> ids = new HashSet<string>(versionableIds ?? new string[0]);
            foreach (OutgoingFileSyncInformation info in outgoing)
            {
                if (info.changeSetSyncDTO == null || info.changeSetSyncDTO.Changes == null)
                    continue;
                foreach (ChangeFolderSyncDTO folder in info.changeSetSyncDTO.Changes)
                {
                    foreach (ChangeSyncDTO change in folder.Changes ?? new ChangeSyncDTO[0])
                    {
                        if (!ids.Contains(change.VersionableItemId))
                            return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Deletes top-level shared folders of a sandbox from its repository workspace and from disk;
    /// the deletion is then delivered as an outgoing change.
    /// </summary>
    public class DeleteTopLevelFolderUtility
    {
        public class DeleteParameters
        {
            public IProgressViewer _parent;
            public List<string> _topLevelFolders;
            public string _sandbox;
        }

        public static void DeleteTopLevelFolderFromSandbox(DeleteParameters param, IProgressMonitor monitor)
        {
            FilesystemClient.DefaultInstance.DeleteInRepository(param._sandbox, param._topLevelFolders, monitor);
        }
    }
}
