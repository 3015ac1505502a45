using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using EnvDTE80;
using com.ibm.team.foundation.core.data;


namespace com.ibm.team.foundation.core.utils
{
    /// <summary>
    /// utility methods for solution
    /// </summary>
    public class SolutionUtils
    {
        /// <summary>
        /// Builds ProjectInfo for every project in the solution that has a file name, using the
        /// projects' full names as the filter.
        /// </summary>
        public static ProjectInfo[] GetAllProjectInSolution()
        {
            List<string> projectNames = new List<string>(GetProjectSolutionInfo());
            return GetProjectInfo(projectNames);
        }

        /// <summary>
        /// Retreives the Project Solution info
        /// </summary>
        /// <returns>returns the array of projects paths</returns>
        public static string[] GetProjectSolutionInfo()
        {
            DTE dte = null;
            DTE2 dte2 = null;
            dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            if (dte != null)
            {
                dte2 = dte.Application as DTE2;
            }

            // store in latest order, the first object should give the latest info
            List<String> solutionDetails = new List<string>();
            if (dte2 != null)
            {
                Projects projects = null;
                projects = dte2.Solution.Projects;

                if (projects != null)
                {
                    foreach (Project proj in projects)
                    {
                        try
                        {
                            // Projects with an empty FileName are skipped. A project that throws
                            // while being read is dropped silently.
                            if (!String.IsNullOrEmpty(proj.FileName))
                            {
                                solutionDetails.Add(proj.FullName);
                            }
                        }
                        catch (Exception)
                        {
                            // ignore the prohject with exception
                        }
                    }
                }
            }

            return solutionDetails.ToArray();
        }

        /// <summary>
        /// To retreive the project Dlls
        /// </summary>
        /// <param name="projectNames">Project Names</param>
        /// <returns>FileInfo list for project dlls in the solution</returns>
        public static ProjectInfo[] GetProjectInfo(List<string> projectNames)
        {
            // The result keeps the order of the solution's Projects collection, not the order of
            // projectNames.
            DTE dte = null;
            DTE2 dte2 = null;
            dte = Package.GetGlobalService(typeof(DTE)) as DTE;
            if (dte != null)
            {
                dte2 = dte.Application as DTE2;
            }
            List<ProjectInfo> retList = new List<ProjectInfo>();
            if (projectNames != null && dte2 != null)
            {
                Projects projects = null;
                projects = dte2.Solution.Projects;

                if (projects != null)
                {
                    foreach (Project proj in projects)
                    {
                        try
                        {
                            // retreive only the projects that are part of the Solution
                            if (projectNames.Contains(proj.FullName))
                            {
                                string projectFilePath = proj.Properties.Item("FullPath").Value.ToString();
                                string outputDirPath = proj.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value.ToString();
                                // projectDllFilePath is computed but not passed on: ProjectInfo
                                // receives the output directory and the project path separately.
                                string projectDllFilePath = Path.Combine(projectFilePath, outputDirPath);
                                string outputFileName = proj.Properties.Item("OutputFileName").Value.ToString();

                                retList.Add(new ProjectInfo(proj.UniqueName, proj.Name, proj.FullName, outputDirPath, outputFileName, projectFilePath));
                            }
                        }
                        catch (Exception)
                        {
                            // do not consider the projects with exceptions, move on to the next project
                        }
                    }
                }
            }
            return retList.ToArray();
        }
    }
}
