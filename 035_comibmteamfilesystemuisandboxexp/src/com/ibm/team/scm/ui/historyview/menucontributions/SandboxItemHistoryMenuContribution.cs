using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.handlers;

using com.ibm.team.filesystem.common;
using System.IO;
using com.ibm.team.filesystem.common.wrappers;
using System.Windows.Controls;
using System.Windows;

namespace com.ibm.team.scm.ui.historyview.menucontributions
{
    /// <summary>
    /// Adds the show-in-history entry to the context menu of files in a working area.
    /// </summary>
    public class SandboxItemHistoryMenuContribution : MenuContribution
    {
        private readonly IHistoryViewPackage historyViewPackage;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="historyViewPackage">The package of the history view that this menu should operate on</param>
        public SandboxItemHistoryMenuContribution(IHistoryViewPackage historyViewPackage)
        {
            this.historyViewPackage = historyViewPackage;
        }


        /// <summary>
        /// Create Menus for the history view. If object is a directory, skip.
        /// </summary>
        /// <param name="element">The element for which the menus are being displayed.</param>
        /// <returns>a menu item for the history view.</returns>
        public override ContributedMenuItem CreateMenuItem(object element)
        {
             
            SandboxItemWrapper wrapper = element as SandboxItemWrapper;
                                   
            FileSystemInfo handle = wrapper.Handle;

            if (handle is DirectoryInfo)
            {
                return null;
            }

            FileItemWrapper fileItemWrapper = SandboxItemWrapperConverter.GetFileItemWraper(wrapper);


            if (fileItemWrapper != null) {

                FileHistoryHandler sandboxItemHistoryHandler = new FileHistoryHandler(historyViewPackage, fileItemWrapper);
                return new ContributedMenuItem()
                 {
                    
                     Command = HistoryCommands.ShowInHistoryView,
                     Header=HistoryCommands.ShowInHistoryView.Text,
                     CommandBindings = { sandboxItemHistoryHandler.Binding },
                     MenuGroup = MenuGroup.Primary,
                     Relevance = 9,
                     
                     Icon = ImagePool.GetImage("historyview.gif", "EnabledIcons/")
                     
                 };
            }

            return null;


        }
        
        

    }
}
