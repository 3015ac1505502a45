/*
 * Declares the routed UI commands for the work-item actions in the source-control UI. Each command
 * pairs a localized menu label with a command name and uses this class as its owner type. Handlers
 * attach to one of these commands, as ResolveWorkItemHandler does with ResolveWorkItem.
 */
namespace com.ibm.team.scm.workitem.commands
{
    using System.Windows.Input;
    using com.ibm.team.filesystem.ui.util;

    class ScmWorkItemCommands
    {
        /// <summary>
        /// The label string is read from ResourceUtil once, when the static field initializes, and
        /// the command keeps that text from then on.
        /// </summary>
        public static RoutedUICommand AssociateWorkItem = new RoutedUICommand(
                ResourceUtil.AssociateWorkItem_Menu,
                "AssociateWorkItem",
                typeof(ScmWorkItemCommands));

        public static RoutedUICommand RemoveWorkItem = new RoutedUICommand(
            ResourceUtil.RemoveWorkItem_Menu,
            "RemoveWorkItem",
            typeof(ScmWorkItemCommands)); 
        
        public static RoutedUICommand ResolveWorkItem = new RoutedUICommand(
            ResourceUtil.ResolveWorkItemCommand_Menu,
            "ResolveWorkItem",
            typeof(ScmWorkItemCommands));

        /// <summary>
        /// The labels for the open and quick-edit commands come from the work-item UI resource
        /// class; the other labels come from the filesystem UI ResourceUtil.
        /// </summary>
        public static RoutedUICommand OpenWorkItem = new RoutedUICommand(
            com.ibm.team.workitem.ui.utils.ResourceUtil.OpenWorkItem,
            "OpenWorkItem",
            typeof(ScmWorkItemCommands));

        public static RoutedUICommand OpenWorkItems = new RoutedUICommand(
            com.ibm.team.workitem.ui.utils.ResourceUtil.OpenWorkItems,
            "OpenWorkItems",
            typeof(ScmWorkItemCommands));

        public static RoutedUICommand DeliverAndResolveWorkItem = new RoutedUICommand(
            ResourceUtil.DeliverAndResolveWorkItem_Menu,
            "DeliverAndResolveWorkItem", typeof(ScmWorkItemCommands));

        public static RoutedUICommand SubmitChangeSetForReview = new RoutedUICommand(
                 ResourceUtil.SubmitForReviewCommand_Menu,
                 "SubmitChangeSetForReview", typeof(ScmWorkItemCommands));

        public static RoutedUICommand CheckInAndAssociateWorkItem = new RoutedUICommand(
            ResourceUtil.CheckInAndAssociateWorkItem_Menu,
            "CheckInAndAssociateWorkItem", typeof(ScmWorkItemCommands));

        /// <summary>
        /// The command name is "QuickEdit", which is not the same as the field name.
        /// </summary>
        public static RoutedUICommand QuickEditWorkItem = new RoutedUICommand(
            com.ibm.team.workitem.ui.utils.ResourceUtil.QuickEditWorkItem_Menu,
            "QuickEdit",
            typeof(ScmWorkItemCommands));
    }
}
