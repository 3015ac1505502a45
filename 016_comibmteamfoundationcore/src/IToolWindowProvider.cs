using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel.Design;

namespace com.ibm.team.foundation.core
{
    /// <summary>
    /// A fixed GUID and COM visibility let this contract be found across the COM boundary. Changing
    /// the GUID breaks existing registrations.
    /// </summary>
    [Guid("035CE373-B4A7-4f12-808F-727095D457AE")]
    [ComVisible(true)]
    public interface IToolWindowProvider
    {
        /// <summary>
        /// Each provider of a Window pane should implement this to return a new instance of it's tool window.
        /// </summary>
        /// <returns>New Tool window</returns>
        ToolWindowPane GetToolWindow();
    }

}
