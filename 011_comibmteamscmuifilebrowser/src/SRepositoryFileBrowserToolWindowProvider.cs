using System.Runtime.InteropServices;

namespace com.ibm.team.scm.ui.filebrowser
{
    /// <summary>
    /// The service type under which the source control package registers its
    /// IRepositoryFileBrowserToolWindowProvider (GetGlobalService(typeof(SRepositoryFileBrowserToolWindowProvider))
    /// gives the provider).
    /// </summary>
    [Guid("5441DB65-9A82-4C42-A63F-9BE37F782E7F")]
    public interface SRepositoryFileBrowserToolWindowProvider
    {
    }
}
