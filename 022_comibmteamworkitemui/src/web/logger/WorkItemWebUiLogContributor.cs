/*
 * Adds extra log files to the logger's zip. The singleton subscribes to Logger.FireContributePaths
 * when DefaultInstance is first read. On each event it searches the application data folder joined
 * with the relative application directory. It collects .txt files whose names start with the
 * current log's base name and adds each one except the current log itself.
 */
using System;
using com.ibm.team.foundation.core;

namespace com.ibm.team.workitem.ui.web.logger
{
    class WorkItemWebUiLogContributor
    {
        /// <summary>
        /// Both parts of the search folder are fixed when the instance is built.
        /// </summary>
        private readonly string applicationData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        private readonly string APP_DIR = EnvironmentUtil.GetRelativeApplicationDirectory();
        private static readonly Object lockInstance = new Object();
        private static WorkItemWebUiLogContributor instance;

        public static WorkItemWebUiLogContributor DefaultInstance
        {
            get
            {
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new WorkItemWebUiLogContributor();
                    }
                }
                return instance;
            }
        }

        private WorkItemWebUiLogContributor()
        {
            com.ibm.team.foundation.core.tracing.Logger.FireContributePaths += new EventHandler<EventArgs>(OnContributePathsEvent);
        }

        private void OnContributePathsEvent(object sender, EventArgs e)
        {
            string filePath = com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.FilePath;

            if (filePath != null)
            {
                System.IO.Path.GetFileName(filePath);
                String filenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(filePath);

                String parentDir = System.IO.Path.Combine(applicationData, APP_DIR);

                if (System.IO.Directory.Exists(parentDir))
                {
                    if (filenameWithoutExtension != null)
                    {
                        // For a log at C:\data\trace.log, the pattern becomes trace*.txt, which
                        // matches trace.txt or trace1.txt in the top directory only.
                        filenameWithoutExtension += "*.txt";
                        String[] matchingLogFilesInParentDir = System.IO.Directory.GetFiles(parentDir, filenameWithoutExtension, System.IO.SearchOption.TopDirectoryOnly);

                        foreach (String matchingLogFileInParentDir in matchingLogFilesInParentDir)
                        {
                            // The comparison is exact and case-sensitive, so the current log is
                            // skipped only when GetFiles returns the same path string as FilePath.
                            if (!matchingLogFileInParentDir.Equals(filePath))
                            {
                                com.ibm.team.foundation.core.tracing.Logger.AddLogFileToZip(matchingLogFileInParentDir);
                            }
                        }
                    }
                }
            }
        }
    }
}
