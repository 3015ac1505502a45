using System;
using System.Collections.Generic;
using com.ibm.team.foundation.json;
using com.ibm.team.calm.foundation.rest.dto;
using com.ibm.team.workitem.ui.editors.widgets;

namespace com.ibm.team.workitem.ui.editors.presentation
{
    /// <summary>
    /// An attribute as the work item editor shows it: its id, type and label, how it is presented
    /// (widget, presentation id, label, read-only, hidden when empty or on creation), the
    /// attributes whose values it depends on, its value providers and its presentation properties.
    /// </summary>
    public class DetailsAttribute
    {
        private readonly List<string> dependentAttributes = new List<string>();
        private readonly List<ScriptvalueProvider> valueProviders = new List<ScriptvalueProvider>();
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public DetailsAttribute(string id, string type, string label)
        {
            Id = id;
            Type = type;
            Label = label;
            IsLabelNeeded = true;
            IsAttributeNeeded = true;
            DisplayVisibility = true;
        }

        public string Id { get; private set; }
        public string Type { get; private set; }
        public string Label { get; private set; }
        public string WidgetType { get; set; }
        public string PresentationId { get; set; }
        public string ItemType { get; set; }
        public string StaticTextProperty { get; set; }
        public bool IsListAttributeType { get; set; }
        public bool IsEnumeration { get; set; }
        public bool IsBulkEditable { get; set; }
        public bool IsCreationAttribute { get; set; }
        public bool IsAttributeNeeded { get; set; }
        public bool IsLabelNeeded { get; set; }
        public bool IsReadOnly { get; set; }
        public bool HideIfCreation { get; set; }
        public bool HideIfEmpty { get; set; }
        public bool AllowAnyValue { get; set; }

        /// <summary>Whether the presentation shows the attribute at all (false: always hidden).</summary>
        public bool DisplayVisibility { get; set; }

        /// <summary>The ids of the states in which the attribute is hidden (comma separated; null: none).</summary>
        public string HideIfInState { get; set; }

        public void AddasDependentAttribute(string attributeId)
        {
            if (!dependentAttributes.Contains(attributeId))
            {
                dependentAttributes.Add(attributeId);
            }
        }

        public List<string> GetDependantAttributes()
        {
            return dependentAttributes;
        }

        public void AddScriptvalueProvider(ScriptvalueProvider provider)
        {
            valueProviders.Add(provider);
        }

        public List<ScriptvalueProvider> GetScriptvalueProviders()
        {
            return valueProviders;
        }

        public void AddToPropertyMap(string key, string value)
        {
            properties[key] = value;
        }

        /// <summary>The presentation property, or null when the presentation has none of that key.</summary>
        public string GetProperty(string key)
        {
            string value;
            return properties.TryGetValue(key, out value) ? value : null;
        }
    }

    /// <summary>A script of an attribute: a validator or a value provider, with its configuration.</summary>
    public class ScriptvalueProvider
    {
        public string ScriptClass { get; set; }
        public string Type { get; set; }
        public JSONObject Configuration { get; set; }
    }

    /// <summary>A section of an editor tab: its slot ("left", "right", ...), label and attributes.</summary>
    public class EditorSectionPresentationAttribute
    {
        public EditorSectionPresentationAttribute(string sectionIdentifier, string sectionLabel)
        {
            SectionIdentifier = sectionIdentifier;
            SectionLabel = sectionLabel;
            SectionAttributes = new List<DetailsAttribute>();
        }

        public string SectionIdentifier { get; private set; }
        public string SectionLabel { get; private set; }
        public List<DetailsAttribute> SectionAttributes { get; private set; }

        public void AddSectionAttribute(DetailsAttribute attribute)
        {
            SectionAttributes.Add(attribute);
        }
    }

    /// <summary>A tab of the work item editor: its layout, label and sections.</summary>
    public class EditorTabPresentationAttribute
    {
        public EditorTabPresentationAttribute(string tabLayoutIdentifier, string tabLabel)
        {
            TabLayoutIdentifier = tabLayoutIdentifier;
            TabLabel = tabLabel;
            SectionPresentationList = new List<EditorSectionPresentationAttribute>();
        }

        public string TabLayoutIdentifier { get; private set; }
        public string TabLabel { get; private set; }
        public List<EditorSectionPresentationAttribute> SectionPresentationList { get; private set; }

        public void AddSection(EditorSectionPresentationAttribute section)
        {
            SectionPresentationList.Add(section);
        }
    }

    /// <summary>
    /// A link type of the project area and, once a work item is loaded, its links of that type.
    /// </summary>
    public class EditorLinksDataFields
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public Uri IconUrl { get; set; }
        public bool IsSingleValued { get; set; }
        public bool IsSource { get; set; }
        public bool IsSymmetric { get; set; }
        public bool IsUserDeleteable { get; set; }
        public bool IsUserWriteable { get; set; }
        public string ItemType { get; set; }
        public List<ServiceProviderDTO> CalmServiceProviders { get; set; }
        public List<LinkData> LinkDataList { get; set; }

        /// <summary>A copy of the link type without links, for one work item.</summary>
        public EditorLinksDataFields Copy()
        {
            EditorLinksDataFields copy = (EditorLinksDataFields)MemberwiseClone();
            copy.LinkDataList = null;
            return copy;
        }
    }

    /// <summary>The state an approval is in (pending, approved, rejected...), with its icon.</summary>
    public class ApprovalState
    {
        public ApprovalState(string stateId, string label, Uri iconUrl)
        {
            StateId = stateId;
            Label = label;
            IconUrl = iconUrl;
        }

        public string StateId { get; private set; }
        public string Label { get; private set; }
        public Uri IconUrl { get; private set; }

        public override string ToString()
        {
            return Label;
        }
    }

    /// <summary>A kind of approval (approval, review, verification), with its icon.</summary>
    public class ApprovalType
    {
        public ApprovalType(string typeId, string label, Uri iconUrl)
        {
            TypeId = typeId;
            Label = label;
            IconUrl = iconUrl;
        }

        public string TypeId { get; private set; }
        public string Label { get; private set; }
        public Uri IconUrl { get; private set; }
    }
}

namespace com.ibm.team.workitem.ui.editors.widgets
{
    using com.ibm.team.process.ui.richhover;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui.editors.presentation;

    /// <summary>Whether a value provider is a validator or computes values.</summary>
    public enum ValueProviderType
    {
        validator,
        valueProvider
    }

    /// <summary>One link of a work item: its target (an item or a web address), comment and icon.</summary>
    public class LinkData
    {
        public string ItemId { get; set; }
        public object Target { get; set; }
        public string Url { get; set; }
        public string Weburi { get; set; }
        public string Comment { get; set; }
        public Uri IconUri { get; set; }
        public RichHoverData HoverData { get; set; }
    }

    /// <summary>One approval of a work item: its approver and state.</summary>
    public class ApprovalsData
    {
        public string Approver { get; set; }
        public ApprovalState State { get; set; }
    }

    /// <summary>An approval of a work item with its approvals by approver and their combined state.</summary>
    public class EditorApprovalDataFields
    {
        public string Name { get; set; }
        public ApprovalType ApprovalType { get; set; }
        public ApprovalState CumulativeState { get; set; }
        public List<ApprovalsData> Approvals { get; set; }
    }

    /// <summary>One change of the work item history as the history widget shows it.</summary>
    public class EditorChangeItemDataFields
    {
        public string Content { get; set; }
        public bool IsHTML { get; set; }
        public ContributorDTO ModifiedUser { get; set; }
        public DateTime ModifiedDate { get; set; }
        public List<InlineLinkDTO> Links { get; set; }
    }

    /// <summary>Whether a time sheet row is new or already saved.</summary>
    public enum ViewStatusTag
    {
        NEW,
        SAVED
    }
}

namespace com.ibm.team.workitem.ui.editors.utils
{
    /// <summary>The presentations the editor shows nothing for.</summary>
    public static class AttributePresentationId
    {
        /// <summary>Presentation kinds that have no widget of their own in this client.</summary>
        private static readonly string[] IGNORED = {
            "com.ibm.team.workitem.kind.internal.emptyPresentation",
            "com.ibm.team.workitem.kind.internal.separator"
        };

        public static bool ShouldIgnorePresentation(string presentationId)
        {
            return presentationId != null && Array.IndexOf(IGNORED, presentationId) >= 0;
        }
    }

    /// <summary>The changed choice of whether commenting on a work item subscribes to it.</summary>
    public class WorkItemEditorPreferenceEventArgs : EventArgs
    {
        public bool? IsSubscribeOnCommentEnabled { get; set; }
    }
}

namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor
{
    /// <summary>Whether a state choice is a state to set or a workflow action to run.</summary>
    public enum StateActionType
    {
        STATE,
        ACTION
    }

    /// <summary>The severities of a save report and the id of the duplicate resolution.</summary>
    public static class LightweightWorkItemEditorConstants
    {
        public const int OK = 0;
        public const int ERROR = 4;
        public const string DUPLICATE_ID = "com.ibm.team.workitem.resolution.duplicate";
    }
}
