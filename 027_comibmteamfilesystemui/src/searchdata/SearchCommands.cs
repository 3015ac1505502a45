/*
 * Declares two routed UI commands, for searching streams and workspace streams, with display text
 * from the resources and this class as owner.
 */
using System.Windows.Input;
using com.ibm.team.filesystem.ui.resources;

namespace com.ibm.team.filesystem.ui.searchdata
{
    public static class SearchCommands
    {
	    public static RoutedUICommand SearchStreams = new RoutedUICommand(FilesystemUIResources.SearchStreams, "SearchStreams", typeof(SearchCommands));				
	    public static RoutedUICommand SearchWorkspaceStreams = new RoutedUICommand(FilesystemUIResources.SearchWorkspace_Menu, "SearchWorkspaceStreams", typeof(SearchCommands));				
    }
}
