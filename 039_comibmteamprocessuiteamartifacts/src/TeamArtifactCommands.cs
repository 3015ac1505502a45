using System.Windows.Input;

namespace com.ibm.team.process.ui.teamartifacts
{
    /// <summary>
    /// The commands of the team artifacts view.
    /// </summary>
    public static class TeamArtifactCommands
    {
        public static readonly RoutedUICommand OpenFeedCommand = new RoutedUICommand("Open", "OpenFeed", typeof(TeamArtifactCommands));
    }
}
