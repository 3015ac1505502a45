using System;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.foundation.ui.wpf
{
    /// <summary>
    /// The base of the extension's tool windows, whose WPF views subclasses host in an
    /// ElementHost that they return as the pane's Window.
    /// </summary>
    public class WpfToolWindowPane : ToolWindowPane
    {
        public WpfToolWindowPane(IServiceProvider provider)
            : base(provider)
        {
        }
    }
}
