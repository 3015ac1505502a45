/*
 * Resolves a file given by a copy-file area and an OS path into a history input. The base input
 * gets no wrapper. Instead, ComputeWrapper asks the filesystem client for the resource's
 * properties and builds workspace, component and file-item wrappers from its share. IsSymlink and
 * IsFolder query the file system on first read and cache the answer.
 */
using System;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.dtos;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.historyview.view.inputs
{
	public class ChangeSetsFromExternalFile : ChangeSetsFromFile
	{
		private readonly String copyFileArea;
		private readonly String osFileName;
		/// <summary>
		/// Null means not yet checked; once set, later changes on disk are not seen.
		/// </summary>
		private bool? isSymlink;
		private bool? isFolder;

		public bool IsSymlink
		{
			get
			{
				if (isSymlink == null)
				{
					isSymlink = SymbolicLinkUtil.IsPathSymlink(osFileName);
				}
				return isSymlink == true;
			}
		}

		public bool IsFolder
		{
			get
			{
				if (isFolder == null)
				{
					isFolder = ResilientPath.IsDirectory(ResilientPath.GetResilientPath(osFileName));
				}
				return isFolder == true;
			}
		}

		public ChangeSetsFromExternalFile(String copyFileArea, String osFileName)
			: base(null)
		{
			// Empty strings are rejected as well as null.
			if (String.IsNullOrEmpty(copyFileArea) || String.IsNullOrEmpty(osFileName))
			{
				throw new ArgumentException("copyFileArea and osFileName must not be null");
			}
			this.copyFileArea = copyFileArea;
			this.osFileName = osFileName;
		}

		protected override Wrapper ComputeWrapper(IProgressMonitor monitor)
		{
			// Work is split into three units, and one of them is passed to the properties lookup.
			monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.ChangeSetsFromExternalFile_operation_description, 3);
			try
			{
				FilesystemClient client = FilesystemClient.DefaultInstance;
				ResourcePropertiesDTO properties = client.GetResourceProperties(copyFileArea, osFileName, new SubProgressMonitor(monitor, 1));

				// Without a share or an item id, the path cannot be mapped to a repository item,
				// so the lookup fails with a CoreException.
				if (properties.Share == null || properties.ItemId == null)
				{
					throw new CoreException(new Status(Severity.ERROR, ScmUIHistoryViewResources.ChangeSetsFromExternalFile_error_resource_not_shared), null);
				}

				String repoUrl = FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);
				// The share's context (item id and name) becomes the workspace, and its component
				// fields become the component.
				WorkspaceWrapper workspace = new WorkspaceWrapper(repoUrl, properties.Share.ContextItemId, properties.Share.ContextName, null, null, false);
				ComponentWrapper component = new ComponentWrapper(workspace, properties.Share.ComponentItemId, properties.Share.ComponentName, null);

				// The name comes from the resource's full path, and the state id pins the file
				// version.
				return new FileItemWrapper(component, properties.ItemId, PathUtil.GetFileNameFromPath(properties.FullPath), properties.StateId, null);
			}
			finally
			{
				// Runs in finally, so the monitor is closed even when the lookup throws.
				monitor.Done();
			}
		}
	}
}
