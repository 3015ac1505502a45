/*
 * Holds the sandbox explorer's routed UI commands as shared instances, each created once with
 * display text from SandboxConstants, a fixed name and this class as owner. Handlers, bindings and
 * menu items all reach the commands through the read-only properties, so they refer to the same
 * object. That shared identity is what lets a CommandBinding for a command catch it when a menu
 * item raises it.
 */
using System.Windows.Input;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.commands
{
    class SandboxCommands
    {
        /// <summary>
        /// No setters exist, so these references never change after type initialization.
        /// </summary>
        private static RoutedUICommand openInWindowsExplorer;
        private static RoutedUICommand copySandboxLocation;
        private static RoutedUICommand setCurrentSandbox;
        private static RoutedUICommand exploreCurrentSandbox;
        private static RoutedUICommand newSandbox;
        private static RoutedUICommand openSolutionOrProjectInSandbox;
        private static RoutedUICommand removeSandbox;

        /// <summary>
        /// The runtime runs this constructor before the first static member access, so every field
        /// is set before any property is read. The second argument is the command's Name, which
        /// handlers such as the open-solution one return as their ActionTitle.
        /// </summary>
        static SandboxCommands()
        {         
            removeSandbox = new RoutedUICommand(SandboxConstants.REMOVE_SANDBOX_ACTION, "RemoveSandbox", typeof(SandboxCommands));          
            openInWindowsExplorer = new RoutedUICommand(SandboxConstants.OPEN_IN_WINDOWS_EXPLORER_ACTION, "OpenInWinExplorer", typeof(SandboxCommands));
            copySandboxLocation = new RoutedUICommand(SandboxConstants.COPY_SANDBOX_LOCATION_ACTION, "CopySandboxLocation", typeof(SandboxCommands));
            setCurrentSandbox = new RoutedUICommand(SandboxConstants.SET_CURRENT_SANDBOX_ACTION, "SetCurrentSandbox", typeof(SandboxCommands));
            newSandbox = new RoutedUICommand(SandboxConstants.NEW_SANDBOX_ACTION, "NewSandbox", typeof(SandboxCommands));
            exploreCurrentSandbox = new RoutedUICommand(SandboxConstants.EXPLORE_CURRENT_SANDBOX_ACTION, "ExploreCurrentSandbox", typeof(SandboxCommands));
            openSolutionOrProjectInSandbox = new RoutedUICommand(SandboxConstants.OPEN_SOLUTION_PROJECT_IN_SANDBOX_ACTION, "OpenSolutionOrProjecInSandbox", typeof(SandboxCommands));
        }

        public static RoutedUICommand RemoveSandbox
        {
            get
            {
                return removeSandbox;
            }
        }
     
        public static RoutedUICommand OpenInWindowsExplorer
        {
            get
            {
                return openInWindowsExplorer;
            }
        }

        public static RoutedUICommand CopySandboxLocation
        {
            get
            {
                return copySandboxLocation;
            }
        }

        public static RoutedUICommand SetCurrentSandbox
        {
            get
            {
               return setCurrentSandbox;
            }
        }

        public static RoutedUICommand ExploreCurrentSandbox
        {
            get
            {
                return exploreCurrentSandbox;
            }
        }

        public static RoutedUICommand OpenSolutionOrProjectInSandbox
        {
            get
            {
                return openSolutionOrProjectInSandbox;
            }
        }

        public static RoutedUICommand NewSandbox
        {
            get
            {
                return newSandbox;
            }
        }
    }
}
