/*
 * Defines the shared WPF routed commands for the file browser. Each has a localized display text,
 * a fixed name and ShowFileCommands as its owner type. The command objects carry no behaviour. A
 * menu item sets one as its Command and adds a CommandBinding that sends Executed and CanExecute
 * to a handler.
 */
using System.Windows.Input;
using com.ibm.team.scm.ui.filebrowser.resources;

namespace com.ibm.team.scm.ui.filebrowser.commands
{
    public class ShowFileCommands
    {
        public static RoutedUICommand CompareWithPrevious = new RoutedUICommand(RepositoryBrowserResources.CompareWithPrevious, "CompareWithPrevious", typeof(ShowFileCommands));
        public static RoutedUICommand CompareWithLocal = new RoutedUICommand(RepositoryBrowserResources.CompareWithLocal, "CompareWithLocal", typeof(ShowFileCommands));
        public static RoutedUICommand CompareWithOther = new RoutedUICommand(RepositoryBrowserResources.CompareWithOther, "CompareWithOther", typeof(ShowFileCommands));
        public static RoutedUICommand OpenFile = new RoutedUICommand(RepositoryBrowserResources.OpenFile, "OpenFile", typeof(ShowFileCommands));
        public static RoutedUICommand ShowRepositoryFiles = new RoutedUICommand(RepositoryBrowserResources.ShowRepositoryFiles, "ShowRepositoryFiles", typeof(ShowFileCommands));
        /// <summary>
        /// These three take their display text from the resource strings with the _Menu suffix
        /// rather than the plain ones.
        /// </summary>
        public static RoutedUICommand OpenLocalFile = new RoutedUICommand(RepositoryBrowserResources.OpenLocalFile_Menu, "OpenLocalFile", typeof(ShowFileCommands));
        public static RoutedUICommand OpenRemoteFile = new RoutedUICommand(RepositoryBrowserResources.OpenRemoteFile_Menu, "OpenRemoteFile", typeof(ShowFileCommands));
        public static RoutedUICommand LoadAs = new RoutedUICommand(RepositoryBrowserResources.LoadAs_Menu, "LoadAs", typeof(ShowFileCommands));
    }
}
