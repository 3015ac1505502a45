using System.Runtime.InteropServices;

namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    /// <summary>
    /// The service type under which the package that hosts the sandbox explorer offers its
    /// ISandboxToolWindowProvider.
    /// </summary>
    [Guid("34B872E8-94B3-472F-B98A-064BE163A79A")]
    public interface SSandboxToolWindowProvider
    {
    }
}
