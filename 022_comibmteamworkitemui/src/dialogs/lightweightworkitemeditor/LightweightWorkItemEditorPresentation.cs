/*
 * Caches, for each project area, the section titles and attribute labels of the built-in overview
 * page of the work item editor presentation. The single instance subscribes to the project-area
 * login event in its constructor. For each logged-in area not yet in the map, it starts a
 * background fetch, and the completion callback parses the returned pages and stores the result.
 * GetFieldNames(projectArea) reads the map and returns null until that callback has stored an
 * entry. One static lock guards the map in the event handler, the callback and the reader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;

using com.ibm.team.RTC.NET.diagnostic;
using PresentationDTO = com.ibm.team.workitem.query.rest.dto.PresentationDTO;

namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor {
    public class LightweightWorkItemEditorPresentation {

        public const string BUILT_IN_OVERVIEW_LAYOUT = "builtInOverviewLayout";
        public const string TITLE_KEY = "title";
        public const String DETAILS_SLOT = "details";
        public const String DESCRIPTION_SLOT = "description";
        public const String DISCUSSION_SLOT = "discussion";

        /// <summary>
        /// An entry is added at most once per project area and is never replaced or removed in this
        /// class.
        /// </summary>
        private readonly Dictionary<ProjectAreaWorkingCopy, LightweightWorkItemEditorFieldNames> projectAreaToFieldNamesMap;
        private static readonly Object lockObject = new Object();
        private static readonly LightweightWorkItemEditorPresentation instance = new LightweightWorkItemEditorPresentation();

        private LightweightWorkItemEditorPresentation() {
            projectAreaToFieldNamesMap = new Dictionary<ProjectAreaWorkingCopy, LightweightWorkItemEditorFieldNames>();
            // Only login events raised after this subscription reach ProjectAreaLoggedIn.
            ProcessEventMediator.DefaultInstance.ProjectAreasLoggedIn += ProjectAreaLoggedIn;
        }

        public static LightweightWorkItemEditorPresentation DefaultInstance {
            get {
                return instance;
            }
        }

        private void ProjectAreaLoggedIn(object sender, ProjectAreaOperationEventArgs e) {
            foreach (ProjectAreaWorkingCopy projectArea in e.GetProjectAreas()) {
                // The check only skips areas already stored. An area whose fetch is still running
                // has no entry yet, so a second login event for it starts another fetch; the later
                // result is then dropped by the ContainsKey check in SetFieldNames.
                lock (lockObject) {
                    if (!projectAreaToFieldNamesMap.ContainsKey(projectArea)) {
                        RetrieveFieldNames(projectArea);
                    }
                }
            }
        }

        private void RetrieveFieldNames(ProjectAreaWorkingCopy projectArea) {
            IProgressViewer viewer = new HiddenProgressViewer();
            // Runs GetFieldNames with a hidden progress viewer. SetFieldNames, per its parameters,
            // then receives the project area, the result, a cancel flag and any error.
            OperationRunner<ProjectAreaWorkingCopy, EditorPresentationDTO> builtInOverviewRunner = new OperationRunner<ProjectAreaWorkingCopy, EditorPresentationDTO>(viewer);
            builtInOverviewRunner.Run(GetFieldNames, projectArea, SetFieldNames);
        }

        private EditorPresentationDTO GetFieldNames(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor) {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_FIELD_NAMES_FOR_QUICK_EDIT_DIALOG, 100);
            try {
                IWorkItemClient client = WorkItemClient.DefaultInstance;
                return client.GetEditorPresentation(projectArea, null, monitor);
            }
            finally {
                // Done is in finally so the monitor is closed even when the request throws.
                ProgressMonitorUtil.Done(monitor);
            }
        }

        private void SetFieldNames(ProjectAreaWorkingCopy projectArea, EditorPresentationDTO result, bool isCancelled, Exception error) {
            // A cancelled or failed fetch stores nothing, so GetFieldNames keeps returning null
            // for that area until a later login event starts another fetch.
            if (isCancelled) {
                return;
            }
            if (error != null) {
                return;
            }
            try {
                if (result != null && result.Pages != null) {
                    LightweightWorkItemEditorFieldNames FieldNames = new LightweightWorkItemEditorFieldNames();
                    foreach (PagePresentationDTO page in result.Pages) {
                        // Only the first page whose Layout equals builtInOverviewLayout is read;
                        // the break at the end of this block ends the page loop. A page with a
                        // null Layout throws here, the catch below logs it, and nothing is stored.
                        if (page.Layout.Equals(BUILT_IN_OVERVIEW_LAYOUT)) {
                            if (page.Sections != null) {
                                foreach (SectionPresentationDTO section in page.Sections) {
                                    // A section without a title property keeps an empty title.
                                    // When there are several, the first property whose Key is
                                    // title wins.
                                    string title = string.Empty;
                                    if (section.Properties != null && section.Properties.Length > 0) {
                                        foreach (Property property in section.Properties) {
                                            if (property.Key.Equals(TITLE_KEY)) {
                                                title = property.Value;
                                                break;
                                            }
                                        }
                                    }

                                    if (section.Slot.Equals(DETAILS_SLOT)) {
                                        FieldNames.details = title;
                                        if (section.Presentations != null) {
                                            foreach (PresentationDTO presentation in section.Presentations) {
                                                if (presentation.AttributeId != null) {
                                                    // Reflection maps each attribute id to a public
                                                    // property with exactly that name on the field-names
                                                    // object, and ids with no such property are skipped.
                                                    // For example, an AttributeId of summary would set a
                                                    // summary property to that presentation's label.
                                                    PropertyInfo attributeLabel = FieldNames.GetType().GetProperty(presentation.AttributeId);
                                                    if (attributeLabel != null) {
                                                        attributeLabel.SetValue(FieldNames, presentation.AttributeLabel, null);
                                                    }
                                                }
                                            }
                                        }
                                    } else if (section.Slot.Equals(DESCRIPTION_SLOT)) {
                                        FieldNames.description = title;
                                    } else if (section.Slot.Equals(DISCUSSION_SLOT)) {
                                        FieldNames.discussion = title;
                                    }
                                }
                            }
                            break;
                        }
                    }
                    // The entry is stored under the lock, and only if none appeared meanwhile, so
                    // the first completed fetch for an area wins.
                    lock (lockObject) {
                        if (!projectAreaToFieldNamesMap.ContainsKey(projectArea)) {
                            projectAreaToFieldNamesMap.Add(projectArea, FieldNames);
                        }
                    }
                }
            }
            catch(Exception e) {
                // An exception while parsing is traced as a warning instead of being raised, and
                // no entry is stored.
                RTCTrace.Msg(TraceLevel.Warning, "LightWeightWorkItemEditorPresentation::SetFieldNames: error " +e);
            }
        }

        /// <summary>
        /// Does not wait for a fetch. It returns null when the fetch has not finished, was
        /// cancelled or failed, or the area never raised a login event after the subscription.
        /// </summary>
        public LightweightWorkItemEditorFieldNames GetFieldNames(ProjectAreaWorkingCopy projectArea) {
            lock (lockObject) {
                if (projectAreaToFieldNamesMap.ContainsKey(projectArea)) {
                    return projectAreaToFieldNamesMap[projectArea];
                }
            }
            return null;
        }
    }
}
