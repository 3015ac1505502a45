using System.Runtime.InteropServices;

namespace com.ibm.team.workitem.ui
{
    /// <summary>
    /// The service type under which the work item package registers its IWorkItemUIProvider
    /// (GetGlobalService(typeof(SWorkItemUIProvider)) gives the provider).
    /// </summary>
    [Guid("2F54A3A5-8C3E-4F0B-9A25-6C0D3E1B7A41")]
    public interface SWorkItemUIProvider
    {
    }
}
