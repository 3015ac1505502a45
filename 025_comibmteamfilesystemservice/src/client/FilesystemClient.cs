using System;
using System.IO;
using com.ibm.team.filesystem.service.@internal.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// Stateless singleton that reads files of workspaces and streams from the file system service
    /// of a repository; every call looks the service up again for the given repository.
    /// </summary>
    public partial class FilesystemClient
    {
        /// <summary>
        /// The folder, under the user's temporary folder, that remote files are copied to.
        /// </summary>
        public const string REMOTE_FILES_FOLDER = "RepositoryFiles";

        private static readonly FilesystemClient instance = new FilesystemClient();

        public static FilesystemClient DefaultInstance
        {
            get { return instance; }
        }

        private FilesystemClient()
        {
        }

        private static IFilesystemRestService GetFilesystemRestService(ITeamRepository repository)
        {
            ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            return manager.GetModeledRestServiceInterface<IFilesystemRestService>();
        }

        /// <summary>
        /// Copies the content of the file at the state from the repository to a local file and
        /// returns its path: the file's name, in a folder of its own for each item and state, so
        /// that an editor opening it picks the editor of its kind and two versions do not meet.
        /// </summary>
        public String GetRemoteFile(ITeamRepository repository, String workspaceItemId, String componentItemId, String fileItemId, String fileItemStateId, String fileName, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, fileName, 2);
            try
            {
                ParmsGetContentForFileState parms = new ParmsGetContentForFileState() { itemId = fileItemId, stateId = fileItemStateId };
                byte[] content = GetFilesystemRestService(repository).getContentForFileState(parms, new SubProgressMonitor(monitor, 1));
                ProgressMonitorUtil.CheckCancel(monitor);

                String folder = Path.Combine(Path.GetTempPath(), REMOTE_FILES_FOLDER, fileItemId, fileItemStateId ?? String.Empty);
                Directory.CreateDirectory(folder);
                String path = Path.Combine(folder, fileName);
                File.WriteAllBytes(path, content ?? new byte[0]);
                monitor.Worked(1);
                return path;
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
