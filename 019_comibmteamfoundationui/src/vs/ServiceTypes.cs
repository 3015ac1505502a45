using System.Runtime.InteropServices;

namespace com.ibm.team.vs.client
{
    /// <summary>
    /// The service type under which a package proffers the IToolWindowProvider that gives the
    /// tool window the record editors are opened for.
    /// </summary>
    [Guid("5C4C4E4B-0D1F-4C47-9A39-2B7C8B0E6A11")]
    [ComVisible(true)]
    public interface SToolWindowProvider
    {
    }

    /// <summary>
    /// The service type under which a package proffers the IUIHierarchyProvider that gives the
    /// hierarchy the record editors are opened in.
    /// </summary>
    [Guid("8E1F0B7A-3C52-4D6B-8F0E-6A2D9C4B5E32")]
    [ComVisible(true)]
    public interface SUIHierarchyProvider
    {
    }
}
