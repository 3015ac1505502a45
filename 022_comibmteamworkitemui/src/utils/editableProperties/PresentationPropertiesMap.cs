using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;
using Attribute = com.ibm.team.workitem.ui.explorer.attributes.Attribute;

namespace com.ibm.team.workitem.ui.utils.editableProperties
{
    /// <summary>
    /// The values each attribute of a project area can take (for the explorer's columns, sorting
    /// and context menus), fetched once per project area and kept for the session. The values of
    /// an attribute are in the server's order; a value's id there (1 based) orders literals such as
    /// priority and severity.
    /// </summary>
    public static class PresentationPropertiesMap
    {
        private static readonly string[] STATE_RESOLUTION_ACTION = { "internalState", "internalResolution", "workflowAction" };

        private static readonly object sync = new object();

        /// <summary>Per project area (repository and item id): attribute id to its values.</summary>
        private static readonly Dictionary<string, Dictionary<string, List<SelectionListItem>>> valuesByProjectArea =
            new Dictionary<string, Dictionary<string, List<SelectionListItem>>>();

        private static string Key(ProjectAreaWorkingCopy projectArea)
        {
            if (projectArea == null || projectArea.Parent == null || projectArea.DTO == null)
            {
                return null;
            }
            return projectArea.Parent.ConnectionInfo.RepositoryURI + projectArea.DTO.ItemId;
        }

        /// <summary>
        /// Fetches the values of the enumeration and list attributes the project area's attributes
        /// (AttributeFactory) hold.
        /// </summary>
        public static void FetchEditableProperties(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            List<string> attributeIds = new List<string>();
            List<Attribute> attributes = AttributeFactory.DefaultInstance.GetAttributesList(projectArea);
            foreach (Attribute attribute in attributes ?? new List<Attribute>())
            {
                if (attribute.IsEnumeration || attribute.IsListAttributeType)
                {
                    attributeIds.Add(attribute.Id);
                }
            }
            Fetch(projectArea, attributeIds.ToArray(), monitor);
        }

        /// <summary>Fetches the states, resolutions and workflow actions of the project area.</summary>
        public static void FetchStateResolutionAndActionValues(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            Fetch(projectArea, STATE_RESOLUTION_ACTION, monitor);
        }

        /// <summary>Whether the states, resolutions and actions of the project area were fetched.</summary>
        public static bool HasStateResolutionAndActionValues(ProjectAreaWorkingCopy projectArea)
        {
            Dictionary<string, List<SelectionListItem>> values = GetPropertyToValueListMap(projectArea);
            if (values == null)
            {
                return false;
            }
            foreach (string attributeId in STATE_RESOLUTION_ACTION)
            {
                if (!values.ContainsKey(attributeId))
                {
                    return false;
                }
            }
            return true;
        }

        private static void Fetch(ProjectAreaWorkingCopy projectArea, string[] attributeIds, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCH_EDITABLE_PROP_VALUES, 100);
            try
            {
                string key = Key(projectArea);
                if (key == null || attributeIds.Length == 0)
                {
                    return;
                }
                UIItemSetDTO[] sets = WorkItemClient.DefaultInstance.GetAllValues(projectArea, null, attributeIds, false, new SubProgressMonitor(monitor, 90));
                lock (sync)
                {
                    Dictionary<string, List<SelectionListItem>> values;
                    if (!valuesByProjectArea.TryGetValue(key, out values))
                    {
                        values = new Dictionary<string, List<SelectionListItem>>();
                        valuesByProjectArea[key] = values;
                    }
                    for (int i = 0; i < attributeIds.Length; i++)
                    {
                        // The sets come in the order asked; a set names its attribute where it can.
                        UIItemSetDTO set = sets != null && i < sets.Length ? sets[i] : null;
                        string attributeId = set != null && !String.IsNullOrEmpty(set.AttributeName) ? set.AttributeName : attributeIds[i];
                        List<SelectionListItem> list = new List<SelectionListItem>();
                        foreach (UIItemDTO value in set != null && set.UiItems != null ? set.UiItems : new UIItemDTO[0])
                        {
                            list.Add(new SelectionListItem(value.Label, value));
                        }
                        values[attributeId] = list;
                    }
                }
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>All fetched values of the project area by attribute id (null before any fetch).</summary>
        public static Dictionary<string, List<SelectionListItem>> GetPropertyToValueListMap(ProjectAreaWorkingCopy projectArea)
        {
            string key = Key(projectArea);
            lock (sync)
            {
                Dictionary<string, List<SelectionListItem>> values;
                return key != null && valuesByProjectArea.TryGetValue(key, out values) ? values : null;
            }
        }

        /// <summary>The values of the attribute (null when not fetched).</summary>
        public static List<SelectionListItem> GetValueList(ProjectAreaWorkingCopy projectArea, string attributeId)
        {
            Dictionary<string, List<SelectionListItem>> values = GetPropertyToValueListMap(projectArea);
            List<SelectionListItem> list;
            lock (sync)
            {
                return values != null && attributeId != null && values.TryGetValue(attributeId, out list) ? list : null;
            }
        }

        /// <summary>
        /// The position (1 based) of the value with this label among the attribute's values; 0
        /// when the value is not known.
        /// </summary>
        public static int GetId(ProjectAreaWorkingCopy projectArea, string attributeId, string label)
        {
            List<SelectionListItem> list = GetValueList(projectArea, attributeId);
            if (list == null || label == null)
            {
                return 0;
            }
            int index = list.FindIndex(item => label.Equals(item.Label));
            return index + 1;
        }
    }
}
