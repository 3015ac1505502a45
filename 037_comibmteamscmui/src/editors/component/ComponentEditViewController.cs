/*
 * Runs the component editor through the base controller's overrides. SetEditorData takes the
 * ComponentEditorData, LayoutEditor builds the caption and the overview tab,
 * FetchEditDataOperation reloads the component through RefreshComponents, and
 * DisplayInitialEditData shows it. The data object is the state that the tab, the caption and the
 * save share. The change flags set by the caption handler and by SetDisplayComponentVisibility
 * decide which server calls RunSaveOperation makes, and the save clears those flags afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.editors.component
{
    /// <summary>
    /// The component editor: shows a component's name, owner and read access in its overview
    /// tab and saves the changes made there (rename, new owner, new access).
    /// </summary>
    public class ComponentEditViewController : RtcEditViewController
    {
        /// <summary>
        /// Null until SetEditorData receives a ComponentEditorData; editor data of any other type
        /// also leaves it null.
        /// </summary>
        private ComponentEditorData data;
        private ComponentEditOverViewTab tabControl;
        private TabbedEditorDefaultCaption captionControl;

        public ComponentEditViewController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact)
            : base(parent, uniqueFileName, uniqueDocumentId, newArtifact)
        {
        }

        protected override string EditedArtifactId
        {
            // With no data yet, the getter returns null and the setter does nothing.
            get { return data == null ? null : data.ComponentId; }
            set { if (data != null) data.ComponentId = value; }
        }

        public override void SetEditorData(object editorData)
        {
            data = editorData as ComponentEditorData;
            // The field is set before the base call, so EditedArtifactId already reflects the new
            // data while the base method runs.
            base.SetEditorData(editorData);
        }

        protected override void LayoutEditor()
        {
            tabControl = new ComponentEditOverViewTab(this);
            // A component without a name starts with an empty caption.
            captionControl = AddDefaultInfoPanel(ScmUILibrary_VSResources.NAME, data.ComponentName ?? string.Empty);
            // Every caption edit copies the name into the data and flags it as a rename for the
            // next save.
            captionControl.CaptionChangedEvent += delegate
            {
                data.ComponentName = captionControl.ItemName;
                data.IsComponentNameChanged = true;
            };
            AddTab(ScmUILibrary_VSResources.OVERVIEW_TAB_CAPTION, tabControl);
            tabControl.DisableControlsAtStartup();
        }

        protected override object FetchEditDataOperation(object arg, IProgressMonitor monitor)
        {
            // Fills the shared data object in place and returns that same object.
            RefreshComponents(monitor);
            return data;
        }

        protected override void DisplayInitialEditData()
        {
            tabControl.InitializeData(data);
        }

        public override string GetCaption()
        {
            // The caption shows the loading message until a name is known.
            return data != null && data.ComponentName != null ? data.ComponentName : CommonMessages.LOADING_MESSAGE;
        }

        /// <summary>
        /// Reads the component (name, owner, read access) from the repository again.
        /// </summary>
        public void RefreshComponents(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibrary_VSResources.FETCHING_COMPONENTS_MESSAGE, 2);
            try
            {
                // Fetches every component in the repository and picks the one by id. If none
                // matches, it returns early and the working copy keeps its previous value.
                ScmComponent component = ScmClient.DefaultInstance.GetAllComponentsInRepository(data.Repository, new SubProgressMonitor(monitor, 1))
                    .FirstOrDefault(c => c.ItemId == data.ComponentId);
                if (component == null)
                {
                    return;
                }
                string ownerId = component.Owner == null ? null : component.Owner.ItemId;
                // An ownerless component sends an empty id list. If no details come back, the id
                // is used for both arguments: owner "u1" gives ComponentOwnerWorkingCopy("u1",
                // "u1"), and no owner gives (null, null).
                ComponentOwnerWorkingCopy owner = ScmClient.DefaultInstance.GetUserDetailsForComponentOwners(data.Repository,
                    ownerId == null ? new List<string>() : new List<string> { ownerId }, new SubProgressMonitor(monitor, 1)).FirstOrDefault()
                    ?? new ComponentOwnerWorkingCopy(ownerId, ownerId);
                data.ComponentWorkingCopy = new ComponentWorkingCopy(data.Repository, component.ItemId, component.Name,
                    new SourceArtifactVisibility(component.Visibility, null), owner);
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Shows the read access: the scope, with the project area it is limited to.
        /// </summary>
        public void SetDisplayComponentVisibility(string visibility, string projectAreaName)
        {
            // For example, "Scoped" with project area "Alpha" shows "Scoped (Alpha)"; a null or
            // empty project area shows only "Scoped".
            data.DisplayComponentVisibility = String.IsNullOrEmpty(projectAreaName) ? visibility : visibility + " (" + projectAreaName + ")";
            data.VisibilityChanged = true;
        }

        /// <summary>
        /// Shows the component's current name in the caption without making the editor dirty.
        /// </summary>
        public void SyncCaptionName()
        {
            // Remembers whether the editor was clean, because setting the caption can mark it
            // dirty; it is made clean again only if it was clean before.
            bool dirty = editor.Dirty;
            captionControl.ItemName = data.ComponentName;
            if (!dirty)
            {
                editor.Dirty = false;
            }
        }

        protected override object RunSaveOperation(object arg, IProgressMonitor monitor)
        {
            // One unit for each possible server call; calls that are skipped leave their unit
            // unused.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibrary_VSResources.FETCHING_COMPONENTS_MESSAGE, 3);
            try
            {
                FilesystemClient client = FilesystemClient.DefaultInstance;
                ComponentWorkingCopy component = data.ComponentWorkingCopy;
                if (data.IsComponentNameChanged)
                {
                    client.RenameComponent(data.Repository, data.ComponentId, data.ComponentName, new SubProgressMonitor(monitor, 1));
                }
                if (data.OwnerChanged)
                {
                    // Passes the working copy's current visibility, or null when the component was
                    // never loaded.
                    client.ChangeComponentOwner(data.Repository, data.ComponentId, data.ComponentName, data.NewOwnerId, data.OwnerType,
                        component == null ? null : component.Visibility, new SubProgressMonitor(monitor, 1));
                }
                // Skipped when no working copy was loaded, even if the access change was flagged.
                if (data.VisibilityChanged && component != null)
                {
                    client.ChangeComponentAccess(data.Repository, data.ComponentId, component.Visibility, data.NewProjectAreaScope, new SubProgressMonitor(monitor, 1));
                }
                // Reached only when every call succeeded. An exception leaves all three flags set,
                // so the next save sends each flagged change again, including a rename that
                // already went through.
                data.IsComponentNameChanged = data.OwnerChanged = data.VisibilityChanged = false;
                return data;
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
