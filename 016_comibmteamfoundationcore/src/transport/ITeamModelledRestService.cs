namespace com.ibm.team.repository.common.transport
{
    /// <summary>
    /// Marks an interface whose methods the REST proxy turns into calls of a modelled service of
    /// the repository server.
    /// </summary>
    public interface ITeamModelledRestService
    {
    }
}
