using System;
using System.IO;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.service.cli
{
    /// <summary>
    /// The IDE's solution as the source control UI needs it: where it is, closing it, and the
    /// IDE windows and dialogs to open one. Outside the IDE there is no solution.
    /// </summary>
    public static class ScmUtil
    {
        private static DTE Dte
        {
            get { return Package.GetGlobalService(typeof(DTE)) as DTE; }
        }

        /// <summary>
        /// The solution file, or the empty string when no solution is open.
        /// </summary>
        public static string GetSolutionFile()
        {
            DTE dte = Dte;
            if (dte == null || dte.Solution == null || !dte.Solution.IsOpen)
            {
                return string.Empty;
            }
            return dte.Solution.FullName ?? string.Empty;
        }

        /// <summary>
        /// The folder of the open solution, or the empty string when none is open.
        /// </summary>
        public static string GetSolutionDirectory()
        {
            string file = GetSolutionFile();
            return file.Length == 0 ? string.Empty : Path.GetDirectoryName(file);
        }

        public static void CloseSolution()
        {
            DTE dte = Dte;
            if (dte != null && dte.Solution != null && dte.Solution.IsOpen)
            {
                dte.Solution.Close(true);
            }
        }

        /// <summary>
        /// The IDE's Open Project dialog, in the given folder when one is named.
        /// </summary>
        public static void OpenSolutionAndProjectDialog(string folder = null)
        {
            DTE dte = Dte;
            if (dte == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                Directory.SetCurrentDirectory(folder);
            }
            dte.ExecuteCommand("File.OpenProject");
        }

        public static void OpenSolutionExplorer()
        {
            DTE dte = Dte;
            if (dte != null)
            {
                dte.ExecuteCommand("View.SolutionExplorer");
            }
        }

        public static void OpenVsErrorListView()
        {
            DTE dte = Dte;
            if (dte != null)
            {
                dte.ExecuteCommand("View.ErrorList");
            }
        }
    }
}
