/*
 * Defines the routed UI commands that the history view's menus and handlers share. Each command is
 * one static instance, so a handler registered for a command and a menu item that invokes it match
 * by object identity. Every command gets a localized display text from a resource class, a fixed
 * name string, and HistoryCommands as its owner type. The handlers in this document pass these
 * instances to their base constructors, so each handler is tied to exactly one command.
 */
using System.Windows.Input;

namespace com.ibm.team.scm.ui.historyview.commands
{
    public class HistoryCommands
    {
        /// <summary>
        /// The second argument is the command name, which is separate from the label. Here the name
        /// is "Refresh", so the name and the field need not match.
        /// </summary>
        public static RoutedUICommand RefreshView = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_refreh_label, "Refresh", typeof(HistoryCommands));
        public static RoutedUICommand ShowInHistoryView = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_show_in_history_label, "ShowInHistoryView", typeof(HistoryCommands));
        public static RoutedUICommand InCurrentFlowTarget = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_show_in_current_flow_target_label, "ShowInCurrentFlowTarget", typeof(HistoryCommands));
        public static RoutedUICommand InComponent = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_show_in_component_label, "ShowComponentHistory", typeof(HistoryCommands));
        public static RoutedUICommand AllInRepository = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_show_all_in_repository_label, "ShowAllInRepository", typeof(HistoryCommands));
        public static RoutedUICommand ShowBaselines = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_show_baselines_label, "ShowBaselinesHistory", typeof(HistoryCommands));
        /// <summary>
        /// These two compare commands take their label from a shared library message class rather
        /// than from the history view resources.
        /// </summary>
        public static RoutedUICommand CompareWithPrevious = new RoutedUICommand(ScmUILibraryCommonMessages.CompareWithPrevious, "CompareWithPrevious", typeof(HistoryCommands));
        public static RoutedUICommand CompareWithLocal = new RoutedUICommand(ScmUILibraryCommonMessages.CompareWithLocal, "CompareWithLocal", typeof(HistoryCommands));
        public static RoutedUICommand CompareWithOther = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_compare_with_others_label, "CompareWithOther", typeof(HistoryCommands));
        public static RoutedUICommand OpenChangeSet = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_open_changeset_label, "OpenChangeSet", typeof(HistoryCommands));
        public static RoutedUICommand OpenChangeSetFile = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_open_file_label, "OpenChangeSetFile", typeof(HistoryCommands));
        public static RoutedUICommand LoadFile = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_load_file_label, "LoadFile", typeof(HistoryCommands));
        public static RoutedUICommand DeleteContent = new RoutedUICommand(ScmUIHistoryViewResources.HistoryCommands_delete_content, "DeleteContent", typeof(HistoryCommands));
    }
}
