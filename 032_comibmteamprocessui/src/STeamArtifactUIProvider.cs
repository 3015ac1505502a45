namespace com.ibm.team.process.ui
{
    /// <summary>
    /// The service type under which the team artifacts package registers its
    /// ITeamArtifactUIProvider.
    /// </summary>
    public interface STeamArtifactUIProvider
    {
    }
}
