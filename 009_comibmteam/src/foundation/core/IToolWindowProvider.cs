/*
 * COM-visible interface with a fixed GUID through which callers obtain a Visual Studio tool window
 * pane.
 */
using System;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;

namespace com.ibm.team.foundation.core
{
    [ComVisible(true)]
    [Guid("035CE373-B4A7-4f12-808F-727095D457AE")]
    public interface IToolWindowProvider
    {
        ToolWindowPane GetToolWindow();
    }
}
