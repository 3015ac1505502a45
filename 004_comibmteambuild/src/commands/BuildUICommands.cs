/*
 * Declares the routed commands of the build UI menus, each with its localized menu text, a unique
 * name and this class as owner; BuildUICommandHandlers binds them to handlers.
 */
using System.Windows.Input;
using com.ibm.team.build.resources;

namespace com.ibm.team.build.commands
{
    /// <summary>
    /// The commands of the build UI's menus; BuildUICommandHandlers makes their bindings.
    /// </summary>
    public static class BuildUICommands
    {
        /// <summary>
        /// Both refresh commands show the same Refresh text; their names and bindings differ. One
        /// refreshes a definition's folder, the other the selected folder itself.
        /// </summary>
        public static readonly RoutedUICommand RefreshBuildDefinition = new RoutedUICommand(BuildUIResources.Refresh_Menu, "RefreshBuildDefinition", typeof(BuildUICommands));
        public static readonly RoutedUICommand RefreshBuildDefinitionFolder = new RoutedUICommand(BuildUIResources.Refresh_Menu, "RefreshBuildDefinitionFolder", typeof(BuildUICommands));
        public static readonly RoutedUICommand ShowBuildResults = new RoutedUICommand(BuildUIResources.ShowBuildResults_Menu, "ShowBuildResults", typeof(BuildUICommands));
        public static readonly RoutedUICommand OpenLatestBuildDetails = new RoutedUICommand(BuildUIResources.OpenLatestBuildDetails_Menu, "OpenLatestBuildDetails", typeof(BuildUICommands));
        public static readonly RoutedUICommand SearchForTaggedBuilds = new RoutedUICommand(BuildUIResources.SearchForTaggedBuilds_Menu, "SearchForTaggedBuilds", typeof(BuildUICommands));
        public static readonly RoutedUICommand RequestBuild = new RoutedUICommand(BuildUIResources.RequestBuild_Menu, "RequestBuild", typeof(BuildUICommands));
        public static readonly RoutedUICommand SubscribeToBuildFeed = new RoutedUICommand(BuildUIResources.SubscribeToBuildFeed_Menu, "SubscribeToBuildFeed", typeof(BuildUICommands));
    }
}
