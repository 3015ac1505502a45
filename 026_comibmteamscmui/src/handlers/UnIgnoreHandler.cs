/*
 * Removes the ignore status from the selected files or folders. On execution it takes the copy
 * file area from the sync cache as the sandbox and collects distinct non-empty relative paths.
 * Each path becomes an operating system path in that sandbox, and all of them go to the ignore
 * utility with a share root. The command is enabled only when there are resources and a non-empty
 * copy file area.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// UnIgnore selected file/folder.
    /// </summary>
    public class UnIgnoreHandler
    {        
        private readonly DependencyObject parentControl;
        private readonly List<ResourceWrapper> resourceWrappers;

        public UnIgnoreHandler(DependencyObject parentControl, List<ResourceWrapper> resourceWrappers)
        {
            this.parentControl = parentControl;
            this.resourceWrappers = resourceWrappers;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs eargs)
        {
            string sandbox = SyncCache.Instance.GetCopyFileArea();

            // find unique paths            
            HashSet<string> paths = new HashSet<string>();
            foreach(ResourceWrapper item in resourceWrappers)
            {
                string path = item.RelativePath;
                if (!string.IsNullOrEmpty(path))
                {
                    paths.Add(path);
                }
            }

            // No usable paths: the method returns and the event stays unhandled.
            if (paths.Count == 0)
            {
                return;
            }

            // generating osPaths
            FilesystemClient client = FilesystemClient.DefaultInstance;
            List<string> osPathList = new List<string>();
            foreach (string path in paths)
            {
                osPathList.Add(client.GetOSPath(sandbox, path, null));
            }
            // The share root is taken from the first OS path alone and used for the whole list.
            string root = SandboxUtil.GetShareRoot(osPathList[0]);

            IgnoreUnignoreUtility.Unignore(sandbox, root, osPathList);
            eargs.Handled = true;
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The copy file area is read again from the sync cache on every query, so enablement
            // follows its current value.
            if (resourceWrappers == null || resourceWrappers.Count == 0
                || string.IsNullOrEmpty(SyncCache.Instance.GetCopyFileArea()))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }
    }
}
