using System;
using System.IO;

namespace com.ibm.team.foundation.core.data
{
    /// <summary>
    /// A project of the open solution and where its build output lies.
    /// </summary>
    public class ProjectInfo
    {
        /// <param name="uniqueName">the project's unique name in the solution</param>
        /// <param name="projectName">the project's name</param>
        /// <param name="fullName">the full path of the project file</param>
        /// <param name="outputPath">the output directory, relative to the project directory</param>
        /// <param name="outFileName">the name of the built file</param>
        /// <param name="projectPath">the project directory</param>
        public ProjectInfo(String uniqueName, String projectName, String fullName, String outputPath, String outFileName, String projectPath)
        {
            UniqueName = uniqueName;
            ProjectName = projectName;
            FullName = fullName;
            OutFileName = outFileName;
            ProjectPath = projectPath;
            FullPath = Path.Combine(projectPath, outputPath);
        }

        public String UniqueName { get; private set; }

        public String ProjectName { get; private set; }

        /// <summary>
        /// The full path of the project file.
        /// </summary>
        public String FullName { get; private set; }

        /// <summary>
        /// The directory that the built file is written to.
        /// </summary>
        public String FullPath { get; private set; }

        public String OutFileName { get; private set; }

        /// <summary>
        /// The project directory.
        /// </summary>
        public String ProjectPath { get; private set; }

        /// <summary>
        /// UTC ticks of the latest change to a file of the project.
        /// </summary>
        public long LastModified { get; set; }
    }
}
