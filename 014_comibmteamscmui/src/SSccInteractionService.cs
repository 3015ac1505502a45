using System.Runtime.InteropServices;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// The service type under which the package offers its <see cref="ISccInteractionService"/>.
    /// </summary>
    [Guid("7E1C2B4A-5D3F-4A8E-9C61-2F0B8D4E6A13")]
    [ComVisible(true)]
    public interface SSccInteractionService
    {
    }
}
