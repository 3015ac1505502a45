using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.widgets;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.wrappers;
using Newtonsoft.Json;

namespace com.ibm.team.workitem.ui.editors.openworkitem
{
    /// <summary>
    /// What the work item editor edits: the work item (or a new one of a type in a project area),
    /// its attribute values as loaded, the defaults of a new item, the values each attribute may
    /// take, which attributes are required, its links, approvals and subscribers, and the link
    /// changes made in the editor that the next save sends.
    /// </summary>
    public class OpenWorkItemEditorData
    {
        private readonly Dictionary<string, object> attributeValues = new Dictionary<string, object>();
        private readonly Dictionary<string, object> defaultValues = new Dictionary<string, object>();
        private readonly Dictionary<string, UIItemDTO[]> editableProperties = new Dictionary<string, UIItemDTO[]>();
        private readonly List<string> requiredProperties = new List<string>();
        private readonly List<Dictionary<string, string>> linkTreeModifiedValues = new List<Dictionary<string, string>>();
        private List<EditorLinksDataFields> linkDataList = new List<EditorLinksDataFields>();
        private List<EditorApprovalDataFields> approvalsList = new List<EditorApprovalDataFields>();
        private List<WorkItemContributorWrapper> subscribersList = new List<WorkItemContributorWrapper>();

        /// <summary>A new work item of the repository.</summary>
        public OpenWorkItemEditorData(ITeamRepository repository) : this(repository, null, -1)
        {
        }

        /// <summary>The work item with the item id and id; a new one when the item id is null.</summary>
        public OpenWorkItemEditorData(ITeamRepository repository, string itemId, int id)
        {
            Repository = repository;
            ItemId = itemId;
            Id = id;
            IsNewFlagOn = itemId == null;
        }

        public ITeamRepository Repository { get; private set; }
        public string ItemId { get; set; }
        public int Id { get; set; }
        public ProjectAreaWorkingCopy ProjectArea { get; set; }
        public string StateId { get; set; }
        public bool IsNewFlagOn { get; set; }

        /// <summary>The type of a new work item, or the current type of an existing one.</summary>
        public string TypeId { get; set; }
        public WorkItemType Type { get; set; }

        /// <summary>The type before a type change, to go back to when the change is undone.</summary>
        public UIItemDTO TypeBackUp { get; set; }

        /// <summary>The type chosen in the editor; a type change while it differs from the type.</summary>
        public UIItemDTO TypeChangedType { get; set; }

        /// <summary>Whether the next save changes the work item's type (to TypeChangedTypeId).</summary>
        public bool IsTypeChange { get; set; }

        /// <summary>The id of the type chosen in the editor for a type change.</summary>
        public string TypeChangedTypeId { get; set; }

        /// <summary>An extra save parameter (such as a state transition flag) for the next save.</summary>
        public string AdditionalSaveParams { get; set; }
        public string CaptionTabString { get; set; }
        public string NewWorkItemTimeStampCaption { get; set; }

        /// <summary>Whether progress is measured by time spent (rather than by estimates).</summary>
        public bool IsProgressModeTimeSpent { get; set; }

        public void AddToWorkItemAttributeMap(string attributeId, object value)
        {
            attributeValues[attributeId] = value;
        }

        /// <summary>The loaded value of the attribute; for a new work item its default value.</summary>
        public object GetworkItemAttributeValue(string attributeId)
        {
            object value;
            if (attributeValues.TryGetValue(attributeId, out value))
            {
                return value;
            }
            return IsNewFlagOn ? GetAtrributeDefaultValue(attributeId) : null;
        }

        public void AddToAtrributeToDefaultValueMap(string attributeId, object value)
        {
            defaultValues[attributeId] = value;
        }

        public object GetAtrributeDefaultValue(string attributeId)
        {
            object value;
            return defaultValues.TryGetValue(attributeId, out value) ? value : null;
        }

        public void AddToWorkItemEditablePropertiesMap(string attributeId, UIItemDTO[] values)
        {
            editableProperties[attributeId] = values;
        }

        public UIItemDTO[] GetWorkItemEditablePropertiesMap(string attributeId)
        {
            UIItemDTO[] values;
            return editableProperties.TryGetValue(attributeId, out values) ? values : null;
        }

        public void AddToRequiredProperties(string attributeId)
        {
            if (!requiredProperties.Contains(attributeId))
            {
                requiredProperties.Add(attributeId);
            }
        }

        public List<string> GetRequiredProperties()
        {
            return requiredProperties;
        }

        public bool IsRequiredProperty(string attributeId)
        {
            return requiredProperties.Contains(attributeId);
        }

        /// <summary>A link added or removed in the editor (see EditorWorkItemUtils.CreateMapForLinksTree).</summary>
        public void AddToLinkTreeModifiedValues(Dictionary<string, string> values)
        {
            linkTreeModifiedValues.Add(values);
        }

        /// <summary>The link changes as the save service takes them: each one as a JSON object.</summary>
        public string[] GetlinkDatainSaveFormat()
        {
            return linkTreeModifiedValues.Select(values => JsonConvert.SerializeObject(values)).ToArray();
        }

        public List<EditorLinksDataFields> GetWorkItemLinkDataList()
        {
            return linkDataList;
        }

        public void SetWorkItemLinkDataList(List<EditorLinksDataFields> links)
        {
            linkDataList = links;
        }

        public List<EditorApprovalDataFields> GetWorkItemApprovalsList()
        {
            return approvalsList;
        }

        public void SetWorkItemApprovalsList(List<EditorApprovalDataFields> approvals)
        {
            approvalsList = approvals;
        }

        public List<WorkItemContributorWrapper> GetWorkItemSubscribersList()
        {
            return subscribersList;
        }

        public void SetWorkItemSubscribersList(List<WorkItemContributorWrapper> subscribers)
        {
            subscribersList = subscribers;
        }

        /// <summary>Forgets all loaded values, defaults, choices and changes, as before a reload.</summary>
        public void ClearAllMapData()
        {
            attributeValues.Clear();
            defaultValues.Clear();
            editableProperties.Clear();
            requiredProperties.Clear();
            linkTreeModifiedValues.Clear();
            linkDataList = new List<EditorLinksDataFields>();
            approvalsList = new List<EditorApprovalDataFields>();
            subscribersList = new List<WorkItemContributorWrapper>();
        }
    }
}

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    using com.ibm.team.process.common;

    /// <summary>A work item type of a project area, as a literal of the "workItemType" attribute.</summary>
    public class WorkItemType : Literal
    {
        public WorkItemType(string identifier, string displayName, Uri iconURL, ProjectAreaWorkingCopy projectArea)
            : base(identifier, "workItemType", displayName, iconURL, projectArea)
        {
        }
    }
}
