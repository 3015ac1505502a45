using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.transport;

namespace com.ibm.team.repository.service.rest
{
    /// <summary>
    /// The repository's own modelled service: what the server tells about itself, the logged-in
    /// user, the licences and their leases.
    /// </summary>
    [RestServiceName("com.ibm.team.repository.service.internal.IRepositoryRestService")]
    public interface IRepositoryRestService : ITeamModelledRestService
    {
        ServerInformation getServerInformation(IProgressMonitor monitor);

        Contributor getCurrentContributor(IProgressMonitor monitor);

        LicensesInfo2DTO getLicenses(IProgressMonitor monitor);

        ContributorLicenseTypeDTO[] getAssignedLicenses(IProgressMonitor monitor);

        void postTerminateLeases(IProgressMonitor monitor);
    }

    /// <summary>
    /// Reads a resource of the repository by its path relative to the repository URI.
    /// </summary>
    public interface IRepositoryContentService
    {
        byte[] getContent(string path, IProgressMonitor monitor);
    }

    /// <summary>
    /// Reads an OSLC resource of the repository, as JSON, by its path relative to the repository
    /// URI.
    /// </summary>
    public interface IRepositoryOSLCContentService
    {
        byte[] getContent(string path, IProgressMonitor monitor);
    }

    /// <summary>
    /// Reads any web resource, of the repository or of an OSLC provider, with the headers and the
    /// session cookie set on it; they stay set for later calls.
    /// </summary>
    public interface IGenericWebService
    {
        void setAcceptHeader(string accept);

        void setOslcVersion(string version);

        void setCookie(string cookie);

        byte[] getContent(string url);
    }

    /// <summary>
    /// Reads an XML document by its URL.
    /// </summary>
    public interface IXMLContentService
    {
        byte[] getContent(string uri);
    }
}
