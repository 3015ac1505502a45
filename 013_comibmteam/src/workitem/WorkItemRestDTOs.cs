// Work item REST DTOs (com.ibm.team.workitem.rest.dto): work items, their attribute values,
// comments, links, history and editor presentations, as the work item services send them.
using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;
using com.ibm.team.workitem.query.rest.dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.ibm.team.workitem.rest.dto
{
    /// <summary>A work item: its ids, state and attribute values, and on request its history.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class WorkItemDTO : Value
    {
        [DataMember(Name = "id")] public int Id { get; set; }
        [DataMember(Name = "itemId")] public string ItemId { get; set; }
        [DataMember(Name = "stateId")] public string StateId { get; set; }
        [DataMember(Name = "attributes")] public AttributeEntry[] Attributes { get; set; }
        [DataMember(Name = "changes")] public ChangeDTO[] Changes { get; set; }

    }

    /// <summary>
    /// One attribute value of a work item. The value is a ContentDTO (text), a UIItemDTO (an
    /// enumeration literal, a state, a type...), a ContributorDTO, a WorkItemDTO or a ListDTO.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class AttributeEntry : Value
    {
        [DataMember(Name = "key")] public string Key { get; set; }
        [DataMember(Name = "value")] [JsonConverter(typeof(ValueConverter))] public object Value { get; set; }
    }

    /// <summary>A key and a value, such as a presentation property.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class Property : Value
    {
        [DataMember(Name = "key")] public string Key { get; set; }
        [DataMember(Name = "value")] public string Value { get; set; }
    }

    /// <summary>A text value (summary, description, comment text); IsHTML when it is markup.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class ContentDTO : Value
    {
        [DataMember(Name = "content")] public string Content { get; set; }
        [DataMember(Name = "html")] public bool IsHTML { get; set; }
    }

    /// <summary>A contributor (user) as a work item value.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class ContributorDTO : Value
    {
        [DataMember(Name = "itemId")] public string ItemId { get; set; }
        /// <summary>The contributor's item id (as for the other values).</summary>
        [IgnoreDataMember] [JsonIgnore] public string Id { get { return ItemId; } }
        [DataMember(Name = "userId")] public string UserId { get; set; }
        [DataMember(Name = "name")] public string Name { get; set; }
        [DataMember(Name = "emailAddress")] public string EmailAddress { get; set; }
    }

    /// <summary>A list value (comments, subscribers, approvals, links...).</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class ListDTO : Value
    {
        [DataMember(Name = "items")] [JsonProperty(ItemConverterType = typeof(ValueConverter))] public Value[] Items { get; set; }
    }

    /// <summary>A link of a comment or change text: where it stands in the text and its target.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class InlineLinkDTO : Value
    {
        [DataMember(Name = "offset")] public int Offset { get; set; }
        [DataMember(Name = "length")] public int Length { get; set; }
        /// <summary>The link's target URIs (the first is the one shown).</summary>
        [DataMember(Name = "uri")] public string[] Uri { get; set; }
        /// <summary>The web addresses of the targets, in the order of Uri.</summary>
        [DataMember(Name = "weburi")] public string[] Weburi { get; set; }
    }

    /// <summary>A comment of the discussion.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class CommentDTO : ContentDTO
    {
        [DataMember(Name = "creationDate")] public DateTime CreationDate { get; set; }
        [DataMember(Name = "creator")] public ContributorDTO Creator { get; set; }
        [DataMember(Name = "links")] public InlineLinkDTO[] Links { get; set; }
    }

    /// <summary>One change of the work item history.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class ChangeDTO : Value
    {
        [DataMember(Name = "content")] public string Content { get; set; }
        [DataMember(Name = "html")] public bool IsHTML { get; set; }
        [DataMember(Name = "modifiedBy")] public ContributorDTO ModifiedBy { get; set; }
        [DataMember(Name = "modifiedDate")] public DateTime ModifiedDate { get; set; }
        [DataMember(Name = "links")] public InlineLinkDTO[] Links { get; set; }
    }

    /// <summary>A link of a work item (or an entry of a list of labelled links).</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class LinkDTO : Value
    {
        [DataMember(Name = "label")] public string Label { get; set; }
        [DataMember(Name = "url")] public string Url { get; set; }
        [DataMember(Name = "comment")] public string Comment { get; set; }
    }

    /// <summary>A category (filed against) value.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class CategoryDTO : UIItemDTO
    {
    }

    /// <summary>An attachment of a work item.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class AttachmentDTO : Value
    {
        [DataMember(Name = "itemId")] public string ItemId { get; set; }
        /// <summary>The attachment's number.</summary>
        [DataMember(Name = "id")] public int Id { get; set; }
        [DataMember(Name = "name")] public string Name { get; set; }
        [DataMember(Name = "contentType")] public string ContentType { get; set; }
    }

    /// <summary>The values an attribute may take, for one attribute.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class UIItemSetDTO : Value
    {
        [DataMember(Name = "attributeName")] public string AttributeName { get; set; }
        [DataMember(Name = "uiItems")] public UIItemDTO[] UiItems { get; set; }
    }

    /// <summary>A status: severity (0 ok, 1 info, 2 warning, 4 error) and message.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class StatusDTO : Value
    {
        [DataMember(Name = "severity")] public int Severity { get; set; }
        [DataMember(Name = "message")] public string Message { get; set; }
        /// <summary>The detail lines of the status.</summary>
        [DataMember(Name = "details")] public string[] Details { get; set; }
    }

    /// <summary>The values a value set provider computed, with its status.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class ValueSetDTO : Value
    {
        [DataMember(Name = "status")] public StatusDTO Status { get; set; }
        [DataMember(Name = "valueSet")] public UIItemDTO[] ValueSet { get; set; }
    }

    /// <summary>An approver's decision on an approval.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class ApproverDTO : Value
    {
        [DataMember(Name = "approver")] public ContributorDTO Approver { get; set; }
        [DataMember(Name = "stateId")] public string StateId { get; set; }
    }

    /// <summary>An approval of a work item: its name, type, combined state and approvers.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class ApprovalDTO : Value
    {
        [DataMember(Name = "name")] public string Name { get; set; }
        [DataMember(Name = "typeId")] public string TypeId { get; set; }
        [DataMember(Name = "stateId")] public string StateId { get; set; }
        [DataMember(Name = "approvals")] public ApproverDTO[] Approvals { get; set; }
    }

    /// <summary>What may be set on a work item: the values of each attribute and which are required.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class WorkItemEditableProperties : Value
    {
        [DataMember(Name = "allValues")] public UIItemSetDTO[] AllValues { get; set; }
        [DataMember(Name = "requiredProperties")] public string[] RequiredProperties { get; set; }
    }

    /// <summary>The cause of a failed save: its status code, description and summary.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class OperationInfoDTO : Value
    {
        [DataMember(Name = "causeStatusCode")] public int CauseStatusCode { get; set; }
        [DataMember(Name = "description")] public string Description { get; set; }
        [DataMember(Name = "summary")] public string Summary { get; set; }
    }

    /// <summary>The report of a save: severity (0 ok, 4 error), message and the saved item.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class OperationReportDTO : Value
    {
        [DataMember(Name = "severity")] public int Severity { get; set; }
        [DataMember(Name = "operationName")] public string OperationName { get; set; }
        [DataMember(Name = "message")] public string Message { get; set; }
        [DataMember(Name = "infos")] public OperationInfoDTO[] Infos { get; set; }
        [DataMember(Name = "workItem")] public WorkItemDTO WorkItem { get; set; }
        [DataMember(Name = "query")] public EditableQueryDTO Query { get; set; }
    }

    /// <summary>A link of the quick information: its link type, direction and target part.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class QuickInformationDTO : Value
    {
        [DataMember(Name = "title")] public string Title { get; set; }
        [DataMember(Name = "linkTypeId")] public string LinkTypeId { get; set; }
        [DataMember(Name = "sourceLink")] public bool IsSourceLink { get; set; }
        [DataMember(Name = "targetPartId")] public string TargetPartId { get; set; }
    }

    /// <summary>A section of an editor page: its slot and the attribute presentations in it.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class SectionPresentationDTO : Value
    {
        [DataMember(Name = "slot")] public string Slot { get; set; }
        [DataMember(Name = "properties")] public Property[] Properties { get; set; }
        [DataMember(Name = "presentations")] public PresentationDTO[] Presentations { get; set; }
    }

    /// <summary>A page (tab) of the work item editor.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class PagePresentationDTO : Value
    {
        [DataMember(Name = "layout")] public string Layout { get; set; }
        [DataMember(Name = "properties")] public Property[] Properties { get; set; }
        [DataMember(Name = "sections")] public SectionPresentationDTO[] Sections { get; set; }
    }

    /// <summary>The editor presentation of a work item type.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class EditorPresentationDTO : Value
    {
        [DataMember(Name = "pages")] public PagePresentationDTO[] Pages { get; set; }
    }

    /// <summary>A link type of a project area.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class LinkTypeDTO : UIItemDTO
    {
        [DataMember(Name = "displayName")] public string DisplayName { get; set; }
        [DataMember(Name = "singleValued")] public bool IsSingleValued { get; set; }
        [DataMember(Name = "source")] public bool IsSource { get; set; }
        [DataMember(Name = "symmetric")] public bool IsSymmetric { get; set; }
        [DataMember(Name = "userDeleteable")] public bool IsUserDeleteable { get; set; }
        [DataMember(Name = "userWriteable")] public bool IsUserWriteable { get; set; }
        [DataMember(Name = "calmServiceProviders")] public com.ibm.team.calm.foundation.rest.dto.ServiceProviderDTO[] CalmServiceProviders { get; set; }
    }

    /// <summary>A time sheet entry: when, how long (in milliseconds), by whom, for what.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class TimeSheetEntryDTO : Value
    {
        [DataMember(Name = "itemId")] public string ItemId { get; set; }
        [DataMember(Name = "startDate")] public string StartDate { get; set; }
        [DataMember(Name = "timeSpent")] public long TimeSpent { get; set; }
        [DataMember(Name = "timeCode")] public string TimeCode { get; set; }
        [DataMember(Name = "workType")] public string WorkType { get; set; }
        [DataMember(Name = "creator")] public ContributorDTO Creator { get; set; }
    }

    /// <summary>The id, summary and type icon of a work item.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.rest.dto")]
    public class WorkItemSummaryDTO : Value
    {
        [DataMember(Name = "id")] public int Id { get; set; }
        /// <summary>The work item's item id (UUID).</summary>
        [DataMember(Name = "itemId")] public string WorkItemItemId { get; set; }
        [DataMember(Name = "summary")] public string Summary { get; set; }
        [DataMember(Name = "ownerItemId")] public string OwnerItemId { get; set; }
        /// <summary>The work item type's id.</summary>
        [DataMember(Name = "type")] public string Type2 { get; set; }
        [DataMember(Name = "typeName")] public string TypeName { get; set; }
        [DataMember(Name = "typeIconURL")] public string TypeIconURL { get; set; }
        /// <summary>The state's id.</summary>
        [DataMember(Name = "state")] public string State { get; set; }
        [DataMember(Name = "stateName")] public string StateName { get; set; }
        [DataMember(Name = "stateIconURL")] public string StateIconURL { get; set; }
        /// <summary>The resolution's id (null while unresolved).</summary>
        [DataMember(Name = "resolution")] public string Resolution { get; set; }
        [DataMember(Name = "resolutionName")] public string ResolutionName { get; set; }
        [DataMember(Name = "resolutionIconURL")] public string ResolutionIconURL { get; set; }
    }

    /// <summary>
    /// One page of work item summaries found by a search: the summaries, where the page starts and
    /// how many work items were found in all.
    /// </summary>
    [DataContract]
    public class WorkItemSummaryPage
    {
        [DataMember(Name = "start")] public int Start { get; set; }
        [DataMember(Name = "total")] public int Total { get; set; }
        [DataMember(Name = "summaries")] public WorkItemSummaryDTO[] WorkItemSummaryDTOs { get; set; }
    }

    /// <summary>
    /// Reads a value of unknown type by its fields: "content" is a ContentDTO, "userId" a
    /// ContributorDTO, "items" a ListDTO, "attributes" a WorkItemDTO, "creator" with "creationDate"
    /// a CommentDTO, "url" with "comment" a LinkDTO, anything else a UIItemDTO.
    /// </summary>
    public class ValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type != JTokenType.Object)
            {
                return token.Type == JTokenType.Null ? null : ((JValue)token).Value;
            }
            JObject o = (JObject)token;
            Type type = typeof(UIItemDTO);
            if (o["creationDate"] != null && o["creator"] != null) type = typeof(CommentDTO);
            else if (o["typeId"] != null && o["approvals"] != null) type = typeof(ApprovalDTO);
            else if (o["content"] != null) type = typeof(ContentDTO);
            else if (o["userId"] != null) type = typeof(ContributorDTO);
            else if (o["items"] != null) type = typeof(ListDTO);
            else if (o["attributes"] != null) type = typeof(WorkItemDTO);
            else if (o["url"] != null && o["comment"] != null) type = typeof(LinkDTO);
            return o.ToObject(type, serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}

namespace com.ibm.team.calm.foundation.rest.dto
{
    /// <summary>An OSLC service provider that a link type can point to.</summary>
    [DataContract(Namespace = "com.ibm.team.calm.foundation.rest.dto")]
    public class ServiceProviderDTO : Value
    {
        [DataMember(Name = "name")] public string Name { get; set; }
        [DataMember(Name = "serviceDocumentUrl")] public string ServiceDocumentUrl { get; set; }
        [DataMember(Name = "itemLinkType")] public string ItemLinkType { get; set; }
    }
}
