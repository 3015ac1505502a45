// Work item query REST DTOs (com.ibm.team.workitem.query.rest.dto): the shapes the work item UI
// reads from and sends to the query services. Wire names are the camel-case property names.
using System.Runtime.Serialization;

namespace com.ibm.team.workitem.query.rest.dto
{
    /// <summary>An item as the UI lists it: its id (or item id), label, icon and arguments.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class UIItemDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "id")] public string Id { get; set; }
        [DataMember(Name = "itemId")] public string ItemId { get; set; }
        [DataMember(Name = "itemType")] public string ItemType { get; set; }
        [DataMember(Name = "label")] public string Label { get; set; }
        [DataMember(Name = "name")] public string Name { get; set; }
        [DataMember(Name = "iconUrl")] public string IconUrl { get; set; }
        /// <summary>The value as a query argument (for example "-1d" for a relative date).</summary>
        [DataMember(Name = "arguments")] public string Arguments { get; set; }
        [DataMember(Name = "archived")] public bool IsArchived { get; set; }
    }

    /// <summary>A query variable (a parameter the user fills in when the query runs).</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class VariableDTO : UIItemDTO
    {
    }

    /// <summary>An operator of an attribute condition ("is", "is not", "before", ...).</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class OperatorDTO : UIItemDTO
    {
        public override string ToString()
        {
            return Label;
        }
    }

    /// <summary>A queryable attribute.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class AttributeDTO : UIItemDTO
    {
        [DataMember(Name = "attributeTypeId")] public string AttributeTypeId { get; set; }
        /// <summary>The ids of the attributes whose values depend on this one.</summary>
        [DataMember(Name = "dependentAttributes")] public string[] DependentAttributes { get; set; }
        [DataMember(Name = "bulkEditable")] public bool IsBulkEditable { get; set; }
        [DataMember(Name = "enumeration")] public bool IsEnumeration { get; set; }
        [DataMember(Name = "multiValued")] public bool IsMultiValued { get; set; }
        /// <summary>The attribute's null value (a UIItemDTO, ContentDTO, ContributorDTO...), if it has one.</summary>
        [DataMember(Name = "nullValue")] [Newtonsoft.Json.JsonConverter(typeof(com.ibm.team.workitem.rest.dto.ValueConverter))] public object NullValue { get; set; }
        /// <summary>The scripts that compute the attribute's values, if any.</summary>
        [DataMember(Name = "valueProvider")] public ValueProviderDTO[] ValueProvider { get; set; }
    }

    /// <summary>A key and a value of a value provider's configuration.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class Property : com.ibm.team.workitem.rest.dto.Property
    {
    }

    /// <summary>A script that computes an attribute's values: its class, type and configuration.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class ValueProviderDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "scriptClass")] public string ScriptClass { get; set; }
        [DataMember(Name = "type")] public string Type { get; set; }
        [DataMember(Name = "properties")] public Property[] Properties { get; set; }
    }

    /// <summary>One condition: attribute, operator, values and variables.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class AttributeExpressionDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "attribute")] public AttributeDTO Attribute { get; set; }
        [DataMember(Name = "operator")] public OperatorDTO Operator { get; set; }
        [DataMember(Name = "values")] public UIItemDTO[] Values { get; set; }
        [DataMember(Name = "variables")] public VariableDTO[] Variables { get; set; }
    }

    /// <summary>A condition as the query parameter wizard shows it.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class ExpressionDTO : AttributeExpressionDTO
    {
    }

    /// <summary>A group of conditions joined by one operator ("AND" or "OR"), with sub groups.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class TermDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "operator")] public string Operator { get; set; }
        [DataMember(Name = "attributeExpressions")] public AttributeExpressionDTO[] AttributeExpressions { get; set; }
        [DataMember(Name = "termExpressions")] public TermDTO[] TermExpressions { get; set; }
    }

    /// <summary>A stored query as the query lists show it.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class QueryDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "itemId")] public string ItemId { get; set; }
        [DataMember(Name = "name")] public string Name { get; set; }
        [DataMember(Name = "description")] public string Description { get; set; }
        [DataMember(Name = "projectAreaItemId")] public string ProjectAreaItemId { get; set; }
        [DataMember(Name = "editable")] public bool? IsEditable { get; set; }
        [DataMember(Name = "hasParameters")] public bool? HasParameters { get; set; }
        [DataMember(Name = "htmlExportLink")] public string HtmlExportLink { get; set; }
        [DataMember(Name = "csvExportLink")] public string CsvExportLink { get; set; }
    }

    /// <summary>A query with its condition tree, as the query editor edits it.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class EditableQueryDTO : QueryDTO
    {
        [DataMember(Name = "stateId")] public string StateId { get; set; }
        [DataMember(Name = "expression")] public TermDTO Expression { get; set; }
    }

    /// <summary>The queries of one scope (a project area, team area or the contributor).</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class ScopedQueriesDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "scope")] public int Scope { get; set; }
        [DataMember(Name = "scopeItemId")] public string ScopeItemId { get; set; }
        [DataMember(Name = "scopeName")] public string ScopeName { get; set; }
        [DataMember(Name = "queries")] public QueryDTO[] Queries { get; set; }
    }

    /// <summary>A column of a result set.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class ColumnHeaderDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "attributeId")] public string AttributeId { get; set; }
        [DataMember(Name = "label")] public string Label { get; set; }
    }

    /// <summary>A work item of a result set: one label and icon per column.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class ResultRowDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "id")] public string Id { get; set; }
        [DataMember(Name = "itemId")] public string ItemId { get; set; }
        [DataMember(Name = "labels")] public string[] Labels { get; set; }
        [DataMember(Name = "iconUrls")] public string[] IconUrls { get; set; }
    }

    /// <summary>The result of running a query: headers, rows, and the total beyond the limit.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class ResultSetDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "headers")] public ColumnHeaderDTO[] Headers { get; set; }
        [DataMember(Name = "rows")] public ResultRowDTO[] Rows { get; set; }
        [DataMember(Name = "limit")] public int Limit { get; set; }
        [DataMember(Name = "totalCount")] public int TotalCount { get; set; }
    }

    /// <summary>How an attribute is edited in a query condition: the widget class and operators.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class PresentationDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "attributeId")] public string AttributeId { get; set; }
        [DataMember(Name = "attributeLabel")] public string AttributeLabel { get; set; }
        [DataMember(Name = "attributeType")] public string AttributeType { get; set; }
        [DataMember(Name = "attribute")] public AttributeDTO Attribute { get; set; }
        [DataMember(Name = "partId")] public string PartId { get; set; }
        [DataMember(Name = "presentationId")] public string PresentationId { get; set; }
        [DataMember(Name = "widgetClass")] public string WidgetClass { get; set; }
        [DataMember(Name = "operators")] public OperatorDTO[] Operators { get; set; }
        [DataMember(Name = "properties")] public com.ibm.team.workitem.rest.dto.Property[] Properties { get; set; }
    }

    /// <summary>A node of the attribute tree (its item is an AttributeDTO or a folder label).</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class TreeDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMember(Name = "item")] public AttributeDTO Item { get; set; }
        [DataMember(Name = "children")] public TreeDTO[] Children { get; set; }
    }

    /// <summary>A work item template: its id, description and the variables it asks for.</summary>
    [DataContract(Namespace = "com.ibm.team.workitem.query.rest.dto")]
    public class WorkItemTemplateDTO : UIItemDTO
    {
        [DataMember(Name = "description")] public string Description { get; set; }
        [DataMember(Name = "attributeVariables")] public VariableDTO[] AttributeVariables { get; set; }
    }
}
