/*
 * Finds the delivery targets of the selected outgoing change sets and fetches, for each one, the
 * owning project area and the process preconditions report for the deliver operation.
 * GetTargetsToAnalyze groups change sets into FlowTargetData entries via GetFlowTargets, then runs
 * ExecuteAnalyseFlowTargets through a blocking operation runner with a status-bar progress viewer.
 * That worker writes its results straight into the FlowTargetData objects, so the list handed in
 * is the list returned. GetEffectedProjects stands apart: it maps the files touched by change sets
 * onto Visual Studio projects and records the newest file write time per project.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Threading;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.ui.resources;

using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.client;
using com.ibm.team.process.common;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.scm.common;
using com.ibm.team.filesystem.rest.client.changeset;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.@internal.common.rest;


namespace com.ibm.team.filesystem.ui.advicehandlers
{
    internal class FlowTargetAnalyzer
    {
        /// <summary>
        /// Names the deliver operation in the operation report query built by GetPreconditionsXML.
        /// </summary>
        private const String OPERATION_ID = "com.ibm.team.scm.client.deliver";

        /// <summary>
        /// Returns null when the selection holds no outgoing change sets or when none of them
        /// targets a logged-in repository; otherwise the returned entries have been passed through
        /// ExecuteAnalyseFlowTargets.
        /// </summary>
        internal static List<FlowTargetData> GetTargetsToAnalyze(IEnumerable<TreeItem> treeitems)
        {

            List<TreeItem> changeSets = TreeItemsUtil.GetOutgoingChangeSets(treeitems);
            if (changeSets == null || changeSets.Count == 0)
            {
                return null;
            }
            List<FlowTargetData> targetsToAnalyse = GetFlowTargets(changeSets);
            if (targetsToAnalyse == null || targetsToAnalyse.Count == 0)
            {
                return null;
            }
            // The progress viewer is bound to the dispatcher of the thread that calls this method.
            IProgressViewer viewer = new VsStatusbarProgressViewer(
                Dispatcher.CurrentDispatcher, FilesystemUIResources.AnalysingFlowTargets);
            OperationRunner<List<FlowTargetData>, Object> runner = new OperationRunner<List<FlowTargetData>, Object>(viewer);
            // Blocking mode is requested because the method returns targetsToAnalyse right after
            // Run, and callers read the fields the worker sets on its items.
            runner.IsBlocking = true;
            runner.Run(ExecuteAnalyseFlowTargets, targetsToAnalyse, FinishAnalyseFlowTargets);
            return targetsToAnalyse;

        }

        /// <summary>
        /// Worker run by the operation runner; it returns null because its output is the mutated
        /// FlowTargetData items. Progress is budgeted at 25 units per target, and each remote call
        /// gets its own 25-unit sub-monitor. Targets whose repository is not found, or whose target
        /// workspace is not a stream, keep null ProjectAreaId, ProjectAreaName and PreCondtionXML.
        /// </summary>
        private static Object ExecuteAnalyseFlowTargets(List<FlowTargetData> argument, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.AnalysingFlowTargets, 25 * argument.Count);
            try
            {
                foreach (FlowTargetData targetData in argument)
                {
                    // A null repository for the target URL means the target is skipped entirely.
                    ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(targetData.RepositoryURL);
                    if (repository != null)
                    {
                        com.ibm.team.filesystem.rest.client.core.WorkspaceDetailsDTO detail =
                            FilesystemClient.DefaultInstance.GetWorkspaceDetails(repository, targetData.TargetWorkspaceID,
                            false, false, new SubProgressMonitor(monitor, 25));
                        // Only stream targets get process information; for other workspaces the
                        // entry is left unfilled.
                        if (detail != null && detail.Stream)
                        {
                            String paUUID;
                            String paName;
                            GetOwningProjectArea(repository, detail, out paUUID, out paName, 
                                new SubProgressMonitor(monitor, 25));
                            targetData.ProjectAreaId = paUUID;
                            targetData.ProjectAreaName = paName;
                            targetData.PreCondtionXML = GetPreconditionsXML(repository, paUUID, paName, new SubProgressMonitor(monitor,25));
                            monitor.Worked(100);
                        }//if
                    }//if
                }// foreach
            }
            finally
            {
                // Done sits in finally so the status bar progress is closed even if a repository
                // call throws.
                monitor.Done();
            }      
            return null;
        }

        /// <summary>
        /// Passed to Run as the completion callback. It is empty because ExecuteAnalyseFlowTargets
        /// stores everything on the argument's items and its result is always null.
        /// </summary>
        private static void FinishAnalyseFlowTargets(List<FlowTargetData> argument, Object result, Boolean iscanceled, Exception exception)
        {

        }

        /// <summary>
        /// Resolves the project area that owns the target workspace. A workspace owned directly by
        /// a project area is looked up by its UUID, and one owned by a team area is resolved to
        /// that team area's project area. Any other owner type, a null owner or a failed lookup
        /// leaves both outputs null and writes an error trace.
        /// </summary>
        private static void GetOwningProjectArea(ITeamRepository repository, com.ibm.team.filesystem.rest.client.core.WorkspaceDetailsDTO workspace,
            out String paUUID, out String paName, IProgressMonitor monitor)
        {

            // Out parameters must be assigned on every path, so they start as null and are
            // replaced only on a successful lookup.
            paUUID = null;
            paName = null;
            if (workspace != null && workspace.Owner != null)
            {

                // Owner type names are compared ordinally with the FlowTargetData constants.
                if (workspace.Owner.TypeName.Equals(FlowTargetData.PROJECT_AREA))
                {
                    ProjectAreaWorkingCopy wc = ProcessClient.DefaultInstance.GetProjectAreaByUUID(
                        repository, workspace.Owner.ItemId, monitor);
                    if (wc != null)
                    {
                        paUUID = wc.DTO.ItemId;
                        paName = wc.DTO.Name;
                    }
                }
                else if (workspace.Owner.TypeName.Equals(FlowTargetData.TEAM_AREA))
                {
                    ProjectAreaWorkingCopy wc = ProcessClient.DefaultInstance.GetProjectAreaForTeamArea(
                        repository, workspace.Owner.ItemId, monitor);
                    if (wc != null)
                    {
                        paUUID = wc.DTO.ItemId;
                        paName = wc.DTO.Name;
                    }
                }
            }


            // This single check covers every failure path above, including unknown owner types.
            if (String.IsNullOrEmpty(paUUID))
            {
                RTCTrace.Msg(TraceLevel.Error, "FlowTargetAnalyzer: Error getting Project Area Info for workspace");
            }
        }



        /// <summary>
        /// Groups change sets by target. Each change set's component sync data names the target
        /// repository URL and workspace id, and change sets with the same FlowTargetData.Key share
        /// one entry. For example, three change sets on one logged-in repository, two flowing to
        /// workspace A and one to B, yield two entries holding two and one change sets. Change sets
        /// whose target repository is not logged in are dropped, so a selection where every target
        /// is logged out gives an empty list.
        /// </summary>
        private static List<FlowTargetData> GetFlowTargets(IEnumerable<TreeItem> changeSets)
        {
            IDictionary<String, FlowTargetData> targets = new Dictionary<String, FlowTargetData>();
            foreach (TreeItem ts in changeSets)
            {
                com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO compData = ts.FindHandleOfType<com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO>();
                // A new entry is built for each change set but is kept only when its key is not
                // yet in the dictionary.
                FlowTargetData ftd_n = new FlowTargetData(compData.TargetRepositoryUrl, compData.TargetWorkspaceItemId);
                if (compData.TargetRepositoryLoggedIn)
                {
                    FlowTargetData ftd_o;
                    if (targets.TryGetValue(ftd_n.Key, out ftd_o))
                    {
                        ftd_o.AddChangeSet(ts);
                    }
                    else
                    {
                        ftd_n.AddChangeSet(ts);
                        targets.Add(ftd_n.Key, ftd_n);
                    }
                }
            }// foreach
            return new List<FlowTargetData>(targets.Values);
        }

        /// <summary>
        /// Asks the server for the deliver operation's report in the context of one project area
        /// and returns the report string. The URL takes the form "&lt;operation report
        /// service&gt;?operationId=&lt;OPERATION_ID&gt;&amp;context=&lt;project area
        /// service&gt;/&lt;projectAreaId&gt;". The two service URLs are fetched first, each with a
        /// 25-unit slice of the 100-unit budget.
        /// </summary>
        private static String GetPreconditionsXML(ITeamRepository repository, String projectAreaId, String projectAreaName, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingProcessInformation, 100);
            try
            {
                IJFSClient jClient = JFSClient.GetInstance(repository);
                String operationServ = jClient.GetOperationReportServiceURL(new SubProgressMonitor(monitor, 25));
                String projectAreaServ = jClient.GetProjectAreaServiceURL(new SubProgressMonitor(monitor, 25));
                return jClient.GetOperationReport(
                    String.Format("{0}?operationId={1}&context={2}/{3}", operationServ, OPERATION_ID, projectAreaServ, projectAreaId), new SubProgressMonitor(monitor, 25));
            }
            finally
            {
                monitor.Done();
            }

        }

        /// <summary>
        /// Collects the Visual Studio projects that contain files changed by the given change sets
        /// and, for each project, the latest write time among those files. Each changed path is
        /// resolved against the sync cache's copy file area to a local OS path before the SCM
        /// provider is asked which controlled projects contain it. A project is listed once even
        /// when several files fall in it.
        /// </summary>
        public static ProjectInfo[] GetEffectedProjects(IScmFunctions scmProvider, IEnumerable<TreeItem> changeSets,
            ICollection<String> excludedProjects)
        {
            List<String> effectedProjects = new List<string>(1);
            IDictionary<String, long> lastModifiedTimes = new Dictionary<String, long>(1);
            //Get all file paths effected by the change sets.
            // There may be redundancy here ...
            foreach (TreeItem ts in changeSets)
            {
                PartialDeliverDilemma parts = new PartialDeliverDilemma();
                TreeItemsUtil.GetOutgoingChanges(parts, ts);
                String copyFileArea = SyncCache.Instance.GetCopyFileArea();
                if (parts.FileList != null)
                {
                    foreach (String relFilePath in parts.FileList)
                    {
                        String resolveRelativePath = FilesystemClient.DefaultInstance.GetOSPath(copyFileArea, relFilePath, null);
                        IList<Microsoft.VisualStudio.Shell.Interop.IVsHierarchy> projects =
                            scmProvider.GetControlledProjectsContainingFile(resolveRelativePath);
                        if (projects != null)
                        {
                            // -1 marks a file missing on disk; it never beats the dictionary
                            // default of 0 below, so missing files never set a time.
                            long lastModified = -1;
                            if (File.Exists(resolveRelativePath))
                            {
                                lastModified = File.GetLastWriteTimeUtc(resolveRelativePath).Ticks;
                            }

                            foreach (Microsoft.VisualStudio.Shell.Interop.IVsHierarchy prj in projects)
                            {
                                String projName = scmProvider.GetProjectFileName(prj);
                                if (!effectedProjects.Contains(projName))
                                {
                                    effectedProjects.Add(projName);
                                }
                                //Now determine which one needs to be build
                                long lastMod;
                                // When the project has no entry yet, lastMod is 0, so any real
                                // tick count wins. For example, files written at ticks 500 and
                                // then 900 in one project store 500, then 900 replaces it; a later
                                // file at 700 leaves 900.
                                Boolean found = lastModifiedTimes.TryGetValue(projName, out lastMod);
                                if (lastModified > lastMod)
                                {
                                    if (found)
                                    {
                                        lastModifiedTimes.Remove(projName);
                                    }
                                    lastModifiedTimes[projName] = lastModified;
                                }
                            }// foreach
                        }// if
                    }// foreach
                }// if
            }// foreach
            // The project names gathered above are turned into ProjectInfo objects here.
            ProjectInfo[] projInfos = SolutionUtils.GetProjectInfo(effectedProjects);
            // Exclusion and the LastModified assignment happen only when both projInfos and
            // excludedProjects are non-null; otherwise the array from SolutionUtils is returned as
            // it is, possibly null.
            if (projInfos != null && excludedProjects != null)
            {
                List<ProjectInfo> lastModifiedProj = new List<ProjectInfo>(projInfos.Length);
                foreach (ProjectInfo pInfo in projInfos)
                {
                    if (!excludedProjects.Contains(pInfo.ProjectName))
                    {
                        long lastMod;
                        // Projects with no recorded time keep their LastModified unchanged.
                        if (lastModifiedTimes.TryGetValue(pInfo.FullName, out lastMod))
                        {
                            pInfo.LastModified = lastMod;
                        }
                        lastModifiedProj.Add(pInfo);
                    }
                }
                projInfos = lastModifiedProj.ToArray();
            }
            return projInfos;
        }
    }
}
