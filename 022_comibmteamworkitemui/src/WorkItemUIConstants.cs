/*
 * Shared ids and ready-made combo box entries for the work item UI: ids of predefined queries,
 * JSON key and command strings, link type ids, and sentinel UIItemDTO entries whose labels come
 * from WorkItemUIResources. The const strings are compiled into every assembly that uses them, so
 * changing one needs those callers rebuilt. The static readonly entries read their resource text
 * once, when the class is first initialized, so they keep the culture current at that moment.
 */
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui
{
    public class WorkItemUIConstants
    {
        /// <summary>
        /// Query ids for the starting page of the work item view; they must match the ids of the
        /// predefined queries exactly.
        /// </summary>
        public const string InitialWorkItemViewPage_ID_OPEN_ASSIGNED_TO_ME = "com.ibm.team.workitem.queries.predefined.myOpen";
        public const string InitialWorkItemViewPage_ID_RECENTLY_CREATED = "com.ibm.team.workitem.queries.predefined.recentlyCreated";
        public const string InitialWorkItemViewPage_ID_NEW_UNASSIGNED = "com.ibm.team.workitem.queries.predefined.incoming";
        /// <summary>
        /// A fixed, unlocalized string; ResourceUtil has a member of the same name that returns the
        /// localized resource text instead, so the two values can differ.
        /// </summary>
        public const string LightweightWorkItemCreator_WorkItemType_Any = "Any";

        /// <summary>
        /// The entry of a combo box whose attribute allows any value: choosing it asks the user
        /// for a value of their own. Its id is never saved.
        /// </summary>
        public static readonly com.ibm.team.workitem.query.rest.dto.UIItemDTO ALLOWANYVALUE_OPTION =
            new com.ibm.team.workitem.query.rest.dto.UIItemDTO { Id = "com.ibm.team.workitem.allowAnyValue", Label = resources.WorkItemUIResources.AllowAnyValue_Option };

        /// <summary>
        /// Short JSON key and value strings used together for link commands; JsomUri keeps its name
        /// as declared.
        /// </summary>
        public const string JsonCmd = "cmd";
        public const string JsonType = "type";
        public const string JsonEnd = "end";
        public const string JsonName = "name";
        public const string JsonItemId = "itemId";
        public const string JsonComment = "comment";
        public const string JsomUri = "uri";
        public const string AddLink = "addLink";
        public const string RemoveLink = "removeLink";
        public const string EndTarget = "target";
        public const string EndSource = "source";
        public const string UpdateLink = "updateLink";

        public const string RelatedLinkCommandId = "com.ibm.team.workitem.linktype.relatedworkitem";
        public const string BlocksLinkCommandId = "com.ibm.team.workitem.linktype.blocksworkitem";
        /// <summary>
        /// This holds the same string as MentionedByLinkCommandId, so code that matches on the id
        /// sees the two as one link type.
        /// </summary>
        public const string MentionsLinkCommandId = "com.ibm.team.workitem.linktype.textualReference";
        public const string MentionedByLinkCommandId = "com.ibm.team.workitem.linktype.textualReference";
        public const string ChangeSetsLinkCommandId = "com.ibm.team.filesystem.workitems.change_set";
        public const string ParentLinkCommandId = "com.ibm.team.workitem.linktype.parentworkitem";
        public const string MakeDuplicateId = "com.ibm.team.workitem.linktype.duplicateworkitem";
        public const string ResolvesLinkCommandId = "com.ibm.team.workitem.linktype.resolvesworkitem";
        public const string RelatedArtifactCommandId = "com.ibm.team.workitem.linktype.relatedartifact";
        public const string SVNLinkTypeCommandId = "com.ibm.team.scm.svn.linkType.workItem";
        public const string AffectsPlanItem = "com.ibm.team.workitem.linktype.cm.affectsPlanItem";
        public const string UpdateBackLinks = "com.ibm.team.workitem.common.internal.updateBacklinks";

        /// <summary>
        /// The double underscore id keeps this sentinel apart from real item ids, and Label and
        /// Arguments both carry the same localized text.
        /// </summary>
        public static readonly UIItemDTO MORE_OPTION = new UIItemDTO { Id = "__MORE_OPTION__", Label = WorkItemUIResources.More, Arguments = WorkItemUIResources.More };

        /// <summary>
        /// Another sentinel entry that follows the same pattern as MORE_OPTION but uses the
        /// unassigned timestamp text.
        /// </summary>
        public static readonly UIItemDTO UNASSIGNED_OPTION = new UIItemDTO { Id = "__UNASSIGNED_OPTION__", Label = WorkItemUIResources.TimeStamp_Unassigned_Value, Arguments = WorkItemUIResources.TimeStamp_Unassigned_Value };
    }
}
