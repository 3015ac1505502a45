using System;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.common.wrappers
{
    /// <summary>
    /// Turns a file of a sandbox into the repository file it is shared as.
    /// </summary>
    public static class SandboxItemWrapperConverter
    {
        /// <summary>
        /// The file in its workspace and component at the state loaded in the sandbox, as the
        /// sandbox's daemon tells; null for a folder, a file in no sandbox or one not shared.
        /// </summary>
        public static FileItemWrapper GetFileItemWraper(SandboxItemWrapper wrapper)
        {
            if (wrapper == null || !wrapper.IsFile)
            {
                return null;
            }
            String path = wrapper.Handle.FullName;
            String sandbox = SandboxUtil.FindExistingSandboxInParentHieracrchy(path);
            if (sandbox == null)
            {
                return null;
            }
            ResourcePropertiesDTO properties = FilesystemClient.DefaultInstance.GetResourceProperties(sandbox, path, false, new NullProgressMonitor());
            if (properties == null || !properties.Shared || properties.Share == null || String.IsNullOrEmpty(properties.ItemId))
            {
                return null;
            }
            WorkspaceWrapper workspace = new WorkspaceWrapper(properties.Share.RepositoryURL, properties.Share.ContextItemId, properties.Share.ContextName,
                null, null, !properties.Share.IsWorkspaceContext);
            ComponentWrapper component = new ComponentWrapper(workspace, properties.Share.ComponentItemId, properties.Share.ComponentName, null);
            return new FileItemWrapper(component, properties.ItemId, wrapper.Handle.Name, properties.StateId, properties);
        }
    }
}
