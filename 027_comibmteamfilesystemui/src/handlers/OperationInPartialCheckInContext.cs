using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class OperationInPartialCheckInContext : OperationContext
    {
        /// <summary>
        /// The dilemma is shared across runs and refilled on each PreRunOperation call.
        /// </summary>
        public PartialDeliverDilemma dilemma;
        private readonly PendingChangesControl control;
        private List<TreeItem> treeitems;

        public OperationInPartialCheckInContext(PendingChangesControl control)
        {
            this.control = control;
            dilemma = new PartialDeliverDilemma();
        }

        /// <summary>
        /// SetContext must be given a List&lt;TreeItem&gt; before PreRunOperation runs; any other
        /// input leaves treeitems null.
        /// </summary>
        public override void SetContext(object input)
        {
            treeitems = input as List<TreeItem>;
        }

        /// <summary>
        /// Returns false only when the user picks Cancel in the partial-deliver dialog. Every other
        /// path, including any other dialog result, lets the operation proceed.
        /// </summary>
        public override bool PreRunOperation(AbstractOperation operation, OperationCommandHandler handler)
        {
            RTCTrace.Msg(TraceLevel.Info, "Executing OperationInPartialCheckInContext.PreRunOperation()...");

            //Clear the content at first
            dilemma.FileList.Clear();
            dilemma.AdditionList.Clear();
            dilemma.DeletionList.Clear();
            TreeItemsUtil.GetOutgoingChanges(dilemma, treeitems);

            // With no additions or deletions, no files can be left out of a project, so the
            // operation proceeds without prompting.
            if (dilemma.AdditionList.Count == 0 && dilemma.DeletionList.Count == 0)
            {
                return true;
            }

            // Only a non-empty list of affected paths brings up the dialog, which shows one path
            // per line and defaults to Cancel.
            List<string> deliverList = GetPartialDeliverList();
            if (deliverList.Count != 0)
            {
                MessageBoxResult result = MessageDialog.DetailedOkCancel(control, 
                    handler.ActionTitle, 
                    FilesystemUIResources.PartialDeliverWarning,
                    string.Join("\n", deliverList.ToArray()),
                    MessageBoxResult.Cancel);
                if (result == MessageBoxResult.OK)
                {
                    return true;
                }
                if (result == MessageBoxResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the OS paths of added or deleted files that the user's project filter does not
        /// cover. An empty result means no warning is shown.
        /// </summary>
        private List<string> GetPartialDeliverList()
        {
            List<string> deliverList = new List<string>();
            // Without a FilterProjects delegate, no filtering is possible and the empty list means
            // no warning. The delegate receives a copy of FileList and returns project paths.
            if (control.FilterProjects != null)
            {
                IList<string> projList = control.FilterProjects.Invoke(new List<string>(dilemma.FileList));
                List<string> addDelList = new List<string>();
                addDelList.AddRange(dilemma.AdditionList);
                addDelList.AddRange(dilemma.DeletionList);
                string copyArea = SyncCache.Instance.GetCopyFileArea();
                // With no copy file area, repository paths cannot be mapped to disk, so the method
                // gives up with an empty list.
                if (string.IsNullOrEmpty(copyArea))
                {
                    return new List<string>();
                }
                List<string> addDelListToValidate = new List<string>();
                foreach (string addDel in addDelList)
                {
                    // .jazzignore entries are skipped. A path is kept only if its repository path
                    // is valid and its mapped OS path also validates.
                    if (!addDel.Contains(".jazzignore") && ResilientPath.ValidateRepositoryPath(addDel))
                    {
                        string os = FilesystemClient.DefaultInstance.GetOSPath(copyArea, addDel, null);
                        if (ResilientPath.ValidateFilePath(os))
                        {
                            addDelListToValidate.Add(os);
                        }
                    }
                }

                // If the solution file itself is among the added or deleted files, no warning is
                // raised at all.
                if (SolutionIncluded(addDelListToValidate))
                {
                    return deliverList; 
                }

                if (projList.Count > 0)
                {
                    foreach (string addDel in addDelListToValidate)
                    {
                        bool foundDir = false;
                        string item = ResilientPath.GetDirectoryName(addDel);
                        // A path is covered when any project path contains its directory as a
                        // substring; for example, directory C:\ws\App is found in
                        // C:\ws\App\App.csproj.
                        foreach (string proj in projList)
                        {
                            if (proj.Contains(item))
                            {
                                foundDir = true;
                                break;
                            }
                        }
                        if (!foundDir)
                        {
                            deliverList.Add(addDel);
                        }
                    }
                    // If every path lies under a filtered project, the list is empty and no
                    // warning is shown.
                    if (deliverList.Count == 0)
                    {
                        return deliverList;
                    }
                    deliverList = GetUnmarkedResources(projList, deliverList);
                }
                else
                {
                    // With no filtered projects, every validated path is checked directly against
                    // the controlled projects.
                    deliverList = GetUnmarkedResources(projList, addDelListToValidate);
                }
            }
            return deliverList;
        }

        /// <summary>
        /// Compares each path with the solution file name using ResilientPath.Equals. It returns
        /// false when no IScmFunctions or solution name is available.
        /// </summary>
        private bool SolutionIncluded(List<string> addDelList)
        {
            IScmFunctions scmFunction = control.GetIScmFunctions();
            if (scmFunction != null)
            {
                string solutionName = scmFunction.GetSolutionFileName();
                if (solutionName == null)
                {
                    return false;
                }
                foreach (string addDel in addDelList)
                {
                    if (ResilientPath.Equals(solutionName, addDel))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps a path only if at least one controlled project contains it and none of those
        /// projects has an empty file name, is a directory, or matches a path in projList. For
        /// example, a file in project A alone is kept, but if project B also holds it and B is in
        /// projList it is dropped.
        /// </summary>
        private List<string> GetUnmarkedResources(IList<string> projList, List<string> resourceList)
        {
            List<string> deliverList = new List<string>();
            IScmFunctions scmFunction = control.GetIScmFunctions();
            if (scmFunction == null)
            {
                return deliverList;
            }
            foreach (string item in resourceList)
            {
                // Files outside every controlled project are never reported.
                IList<IVsHierarchy> prList = scmFunction.GetControlledProjectsContainingFile(item);
                if (prList == null || prList.Count == 0)
                {
                    continue;
                }

                //if item belongs to any project in prList
                bool itemMissing = false;
                bool itemIsDir = false;
                bool itemSelected = false;
                foreach (IVsHierarchy pr in prList)
                {
                    string prName = scmFunction.GetProjectFileName(pr, true);
                    if (String.IsNullOrEmpty(prName))
                    {
                        itemMissing = true;
                        continue;
                    }
                    // Projects whose file name is an existing directory, such as folder-based
                    // projects, exclude the path from the warning.
                    if (ResilientPath.ValidateDirectoryPath(prName) && Directory.Exists(prName))
                    {
                        itemIsDir = true;
                        continue;
                    }
                    foreach (string proj in projList)
                    {
                        if (ResilientPath.Equals(prName, proj))
                        {
                            itemSelected = true;
                        }
                    }
                }
                if (!itemMissing && !itemIsDir && !itemSelected)
                {
                    deliverList.Add(item);
                }
            }

            return deliverList;
        }
    }
}
