using System;
using System.Collections.Generic;
using com.ibm.team.process.common;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.utils.editableProperties;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    /// <summary>
    /// 
    /// AttributeFactory is a factory for creating WorkItem editor attributes .
    /// It retrieves the list of WorkItem attributes for the given project area
    /// from the server
    /// 
    /// </summary>
    public class AttributeFactory
    {

        #region Singleton
        /// <summary>
        /// A single shared cache for the whole process; the dictionary has no locking, so
        /// concurrent Resolve calls on one project area can collide.
        /// </summary>
        private static readonly AttributeFactory instance = new AttributeFactory();
        public static AttributeFactory DefaultInstance
        {
            get { return instance; }
        }
        private AttributeFactory()
        {
            projectAreaToAttributesMap = new Dictionary<string, List<Attribute>>();
        }
        #endregion

        /// <summary>
        /// The key joins repository URI and project area item ID so the same item ID on two servers
        /// stays separate. A null project area gives a null key, which every lookup treats as
        /// unknown.
        /// </summary>
        private static String GetMapKeyString(ProjectAreaWorkingCopy projectArea)
        {
            return projectArea != null ? projectArea.Parent.ConnectionInfo.RepositoryURI + projectArea.DTO.ItemId : null;
        }

        /// <summary> Serves as a cache to store attributes retrieved from server effieciently </summary>
        private readonly Dictionary<String, List<Attribute>> projectAreaToAttributesMap;

        /// <summary>
        /// returns true if the attributes of this project area have already been fetched from the server
        /// </summary>
        /// <param name="projectArea"></param>
        public bool IsKnownProjectArea(ProjectAreaWorkingCopy projectArea)
        {
            String key = GetMapKeyString(projectArea);

            //if this is a known project area then we have fetched its attributes from the server
            if (projectAreaToAttributesMap != null && key != null && projectAreaToAttributesMap.ContainsKey(key))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Whether the states, resolutions and workflow actions of the project area have been
        /// fetched (for the state and resolution context menus).
        /// </summary>
        public bool HasStateValuesretrievedforProjectArea(ProjectAreaWorkingCopy projectArea)
        {
            return PresentationPropertiesMap.HasStateResolutionAndActionValues(projectArea);
        }

        /// <summary>
        /// fetches a tree of attributes from theserver
        /// </summary>
        /// <param name="projectArea"></param>
        /// <param name="monitor"></param>
        public void Resolve(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            // The 100 units are either all reported at once for a cached area or passed to the
            // server call through monitor.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTES, 100);
            try
            {
                // Already cached areas skip the server round trip, so the list is fetched once per
                // area for the process lifetime.
                if (this.IsKnownProjectArea(projectArea))
                {
                    monitor.Worked(100);
                    return;
                }

                TreeDTO attributeTree = QueryEditorClient.DefaultInstance.GetAttributeTree(projectArea, monitor);
                // Cancellation is checked before the cache is written, so a cancelled fetch never
                // leaves a partial list behind.
                ProgressMonitorUtil.CheckCancel(monitor);
                if (attributeTree != null)
                {
                    // A null tree or one with no children is not cached, so the next Resolve asks
                    // the server again.
                    if (attributeTree.Children != null && attributeTree.Children.Length > 0)
                    {
                        List<Attribute> attributeList = new List<Attribute>();
                        foreach (TreeDTO t in attributeTree.Children)
                        {
                            // Only AttributeDTO children become attributes; other tree nodes are
                            // skipped, and nested children are not visited.
                            if (t.Item != null && t.Item is AttributeDTO)
                            {
                                AttributeDTO client = t.Item;
                                Attribute a = new Attribute(client.Id, client.AttributeTypeId, client.Label, client.IsBulkEditable);
                                a.IsListAttributeType = client.IsMultiValued;
                                a.IsEnumeration = client.IsEnumeration;
                                attributeList.Add(a);
                            }
                        }
                        //any further categorization of attributes would have gone here ...
                        String s = GetMapKeyString(projectArea);
                        // Add throws on a duplicate key if two Resolve calls for one area pass the
                        // known check together.
                        projectAreaToAttributesMap.Add(s, attributeList);
                    }
                }
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }
        /// <summary>
        /// Loads the editable property values for the project area through
        /// PresentationPropertiesMap, giving that call the full 5000 units.
        /// </summary>
        public void FetchValues(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCH_EDITABLE_PROP_VALUES, 5000);
            try
            {
                PresentationPropertiesMap.FetchEditableProperties(projectArea, new SubProgressMonitor(monitor, 5000));
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Returns the list of attributes for this projectarea
        /// </summary>
        /// <param name="projectArea"></param>
        /// <returns></returns>
        public List<Attribute> GetAttributesList(ProjectAreaWorkingCopy projectArea)
        {
            if (projectAreaToAttributesMap != null && IsKnownProjectArea(projectArea))
            {
                String s = GetMapKeyString(projectArea);
                // Returns the cached list itself, so changes made by callers show up for every
                // later reader.
                return projectAreaToAttributesMap[s];
            }
            return null;
        }

        /// <summary>
        /// gets an Attribute with the specified ID, returning null if not defined (or not resolved)
        /// </summary>
        /// <param name="projectArea"></param>
        /// <param name="attributeId"></param>
        /// <returns></returns>
        public Attribute GetAttribute(ProjectAreaWorkingCopy projectArea, String attributeId)
        {
            if (projectAreaToAttributesMap != null && IsKnownProjectArea(projectArea))
            {
                String key = GetMapKeyString(projectArea);
                List<Attribute> attributes = projectAreaToAttributesMap[key];
                foreach (Attribute a in attributes)
                {
                    // An exact, case-sensitive match wins if it comes first in the list;
                    // attributeId must not be null.
                    if (a.Id.Equals(attributeId))
                    {
                        return a;
                    }
                    else if (attributeId.Equals("action") && a.Id.Equals("internalState"))
                    {
                        return a;
                    }
                }
            }
            return null;
        }
    }

}
