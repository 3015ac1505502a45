/*
 * Lists the projects in the open Visual Studio solution through the DTE automation object and
 * describes them. GetAllProjectInSolution passes full names from GetProjectSolutionInfo to
 * GetProjectInfo. GetProjectSolutionInfo takes those names only from projects that have a project
 * file. GetProjectInfo walks Solution.Projects again and builds a ProjectInfo for each project
 * whose FullName is in that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.foundation.core.data;

namespace com.ibm.team.foundation.core.utils
{
    public class SolutionUtils
    {
        public static ProjectInfo[] GetAllProjectInSolution()
        {
            return GetProjectInfo(new List<string> (GetProjectSolutionInfo()));
        }

        /// <summary>
        /// Returns the directory holding the solution file. It returns null when there is no DTE,
        /// no solution, or an empty solution FullName.
        /// </summary>
        public static string GetSolutionPath()
        {
            DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            DTE2 application = dte != null ? dte.Application as DTE2 : null;
            if (application != null && application.Solution != null && !string.IsNullOrEmpty(application.Solution.FullName))
            {
                return Path.GetDirectoryName(application.Solution.FullName);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This method returns the full names of the projects within a solution that have a project file
        /// </summary>
        public static string[] GetProjectSolutionInfo()
        {
            DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            DTE2 application = dte != null ? dte.Application as DTE2 : null;
            List<string> projectList = new List<string>();

            if (application != null)
            {
                Projects projects = application.Solution.Projects;
                if (projects != null)
                {
                    foreach (Project p in projects)
                    {
                        // A project that throws while being read is skipped, and the rest are
                        // still listed.
                        try
                        {
                            // Enterprise Templates are a set of pre-configured projects that do not have project file
                            // as we don't want to take any action on those projects, exclude them
                            if (!string.IsNullOrEmpty(p.FileName))
                            {
                                // FileName decides inclusion, but FullName is what gets stored,
                                // and GetProjectInfo matches on FullName.
                                projectList.Add(p.FullName);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return projectList.ToArray();
        }

        /// <summary>
        /// A null name list, or no DTE, gives an empty array. The order of the result follows
        /// Solution.Projects, not projectNames.
        /// </summary>
        public static ProjectInfo[] GetProjectInfo(List<string> projectNames)
        {
            DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            DTE2 application = dte != null ? dte.Application as DTE2 : null;
            List<ProjectInfo> projectList = new List<ProjectInfo>();

            if (projectNames != null && application != null)
            {
                Projects projects = application.Solution.Projects;
                if (projects != null)
                {
                    foreach (Project p in projects)
                    {
                        // A property that is missing or throws drops only that project from the
                        // result.
                        try
                        {
                            // Matching is an exact, case-sensitive comparison against FullName, as
                            // returned by GetProjectSolutionInfo.
                            if (projectNames.Contains(p.FullName))
                            {
                                string sourcePath = p.Properties.Item("FullPath").Value.ToString();
                                // OutputPath is read from the active configuration, so the result
                                // depends on the selected build configuration. It is passed to
                                // ProjectInfo as read, not combined with sourcePath.
                                string outputPath = p.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value.ToString();
                                string output = Path.Combine(sourcePath, outputPath);
                                string FilePath = p.Properties.Item("OutputFileName").Value.ToString();

                                projectList.Add(new ProjectInfo(p.UniqueName, p.Name, p.FullName, outputPath, FilePath, sourcePath));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return projectList.ToArray();
        }
    }
}
