/*
 * Base for change-set command handlers: subclasses supply the routed-command execute and
 * can-execute handlers plus the repository URL and workspace ID. The static helpers wrap given
 * change-set IDs in a workspace-scoped input and pass it to an explorer view.
 */
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.filesystem.changeset.ui;

namespace com.ibm.team.filesystem.changeset.handler
{
    abstract public class BaseHandler
    {
        #region abstract methods for derived class
        public abstract void CmdExecuted(object sender, ExecutedRoutedEventArgs args);
        public abstract void CmdCanExecute(object sender, CanExecuteRoutedEventArgs args);
        protected abstract string GetRepositoryURL();
        protected abstract string GetWorkspaceID();
        #endregion

        /// <summary>
        /// Convenience overload that always uses OpenMode.Open.
        /// </summary>
        public static  void ShowChangeSets(string repositoryURL, string workspaceID, string[] changeSetIDs, ChangeSetExplorerView view)
        {
            ShowChangeSets(repositoryURL, workspaceID, changeSetIDs, ChangeSetConfigInput.OpenMode.Open, view);
        }

        public static void ShowChangeSets(string repositoryURL, string workspaceID, string[] changeSetIDs, ChangeSetConfigInput.OpenMode mode, ChangeSetExplorerView view)
        {
            // With a null view the call does nothing and builds no input.
            if (null != view)
            {
                ChangeSetConfigInput input = new ChangeSetConfigInput()
                {
                    RepositoryURL = repositoryURL,
                    ContextID = workspaceID,
                    ContextIDType = "workspace",
                    ChangeSetIDs = changeSetIDs,
                    IsInComing = false,
                    Mode = mode
                };

                view.ShowChangeSets(input);
            }
        }
    }
}
