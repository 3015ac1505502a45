using System.Windows.Input;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// Commands used for Scm UI.
    /// Commands that need to be always available, regardless of focus belong here.
    /// Commands that are focused based will need to be defined on those specific focused controls.
    /// </summary>
    static public class ScmUICommands
    {
        /// <summary>
        /// The second argument is the command's name and the type is its owner, so the label can be
        /// localized while the name stays fixed for lookups.
        /// </summary>
        public static RoutedUICommand Ignore = new RoutedUICommand(
            ResourceUtil.IgnoreCommand_Menu,
            "Ignore",
            typeof(ScmUICommands));

        public static RoutedUICommand AddToIgnore = new RoutedUICommand(
            ResourceUtil.AddToIgnoreCommandStr,
            "AddToIgnore",
            typeof(ScmUICommands));

        public static RoutedUICommand RemoveFromIgnore = new RoutedUICommand(
            ResourceUtil.RemoveFromIgnoreCommandStr,
            "RemoveFromIgnore",
            typeof(ScmUICommands));

        /// <summary>
        /// These fields are public and not readonly, so any code can swap a command out and
        /// bindings made earlier keep the old instance.
        /// </summary>
        public static RoutedUICommand Annotate = new RoutedUICommand(
            ScmUIResources.Annotate_Title,
            "Annotate",
            typeof(ScmUICommands));

        /// <summary>
        /// This command reports changesets resolved by a workitem (and related files) associated with a file or folder
        /// </summary>
        public static RoutedUICommand locateChangeSet = new RoutedUICommand(
            SCMUIConstants.LOCATE_CHANGESET_ACTION,
            SCMUIConstants.LOCATE_CHANGESET_ACTION_NAME,
            typeof(ScmUICommands));
    }
}
