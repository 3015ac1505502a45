/*
 * Builds the list of load rule files offered for a sandbox. Initialize sets the default
 * destination folder and names one file for each workspace that SyncCache reports as loaded.
 * UpdateLoadRuleContent then fills each file's text from load rule DTOs, matched by position.
 * Initialize must run first, because LoadRuleFiles stays null until it does.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.common.@internal.rest.client.sandbox;
using com.ibm.team.scm.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.process.common;
using com.ibm.team.foundation.core.io;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    public class LoadRuleGenerationData
    {
        private const string DEFAULT_LOADRULE_EXTENSION = ".loadrule";

        /// <summary>
        /// Sandbox whose display name backs SandboxPath and gives the base for the generated file
        /// names.
        /// </summary>
        private readonly SandboxWorkingCopy sandbox;
        public List<LoadRuleFile> LoadRuleFiles { get; private set; }
        public string DestinationFolder { get; set; }
        public string SandboxPath { get { return sandbox.DisplayName; } }

        public LoadRuleGenerationData(SandboxWorkingCopy sandboxWorkingCopy)
        {
            this.sandbox = sandboxWorkingCopy;
        }

        public void Initialize()
        {
            // The default destination is the per-user local application data folder; callers can
            // replace it through the setter.
            DestinationFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string sandboxName = ResilientPath.GetFileName(SandboxPath);

            List<WorkspaceWrapper> loadedWorkspaces = SyncCache.Instance.GetLoadedWorkspaces();

            this.LoadRuleFiles = new List<LoadRuleFile>(loadedWorkspaces.Count);
            // Numbering starts at 1 and follows the order of the loaded workspaces. With a sandbox
            // name of box and two workspaces, the files are box1.loadrule and box2.loadrule.
            int i = 1;
            foreach (WorkspaceWrapper ws in loadedWorkspaces)
            {
                LoadRuleFiles.Add(new LoadRuleFile(sandboxName + i++ + DEFAULT_LOADRULE_EXTENSION, ws.Name));
            }
        }

        /// <summary>
        /// DTOs are paired with files by position, so their order must match the workspace order
        /// used in Initialize. DTOs past the last file are ignored, and with fewer DTOs the
        /// remaining files keep their current content. Example: with three DTOs and two files,
        /// files 0 and 1 are set, then j equals 2 and the loop breaks.
        /// </summary>
        public void UpdateLoadRuleContent(SandboxLoadRuleDTO[] loadRuleDtos)
        {
            int j = 0;
            foreach (SandboxLoadRuleDTO loadRuleDto in loadRuleDtos)
            {
                LoadRuleFiles[j++].Content = loadRuleDto.Rule;
                if (j == LoadRuleFiles.Count)
                {
                    break;
                }
            }
        }
    }
    
    public class LoadRuleFile
    {
        private readonly string workspaceName;

        public string Filename { get; set; }
        public string Directory { get; set; }
        public string Content { get; set; }

        /// <summary>
        /// Label made of the file name, two spaces, then the workspace detail resource formatted
        /// with the workspace name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return Filename + "  " + String.Format(SCMUILibraryResources.Load_Rule_File_Workspace_Detail, workspaceName);
            }
        }

        public LoadRuleFile(string fileName, string workspaceName)
        {
            this.Filename = fileName;
            this.workspaceName = workspaceName;
        }
    }
}
