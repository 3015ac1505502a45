using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.client
{
    public partial interface IFilesystemDaemonRestService
    {
        /// <summary>
        /// Changes the properties of the path (relative to the sandbox).
        /// </summary>
        ResourcePropertyChangeResultDTO postResourceProperties(String sandboxPath, String path, ParmsResourcePropertyChange change, IProgressMonitor monitor);
    }

    public partial class FilesystemClient
    {
        /// <summary>
        /// Changes the line delimiter, MIME type, link type or user properties of a resource of
        /// the sandbox, as the change names them.
        /// </summary>
        public ResourcePropertyChangeResultDTO SetResourceProperties(String sandbox, String path, ParmsResourcePropertyChange change, IProgressMonitor monitor)
        {
            return GetDaemonService(sandbox).postResourceProperties(sandbox, GetSandboxPath(sandbox, path, null), change, monitor);
        }
    }
}
