using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;

namespace com.ibm.team.process.ui.web
{
    /// <summary>
    /// The fixed GUID identifies this interface to COM. Changing it breaks existing COM clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("1866692A-C40D-4043-922E-BE25964DC334")]
    public interface IVisualStudioWebUIProvider : IWebClientUIProvider
    {
        /// <summary>
        /// Create tool window instances for Visual Studio
        /// </summary>
        ToolWindowPane[] GetWebUIToolWindows();
    }

}
