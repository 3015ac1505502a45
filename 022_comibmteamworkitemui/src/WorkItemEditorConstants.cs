/*
 * Collects public string constants used as JSON field keys, link command names, link end names and
 * link type identifiers. Being const, each value is copied into every calling assembly at compile
 * time, so changing one means rebuilding those callers before the new value takes effect.
 */
namespace com.ibm.team.workitem.ui {
    public class WorkItemEditorConstants {
        /// <summary>
        /// Key names for JSON fields; the string values, not the member names, are what appear in
        /// the data, so renaming a member is harmless but editing a value changes the key that is
        /// written or looked up.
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
        /// <summary>
        /// Values naming which end of a link an item occupies, target or source.
        /// </summary>
        public const string EndTarget = "target";
        public const string EndSource = "source";

        public const string UpdateLink = "updateLink";
        public const string RelatedLinkCommandId = "com.ibm.team.workitem.linktype.relatedworkitem";
        public const string BlocksLinkCommandId = "com.ibm.team.workitem.linktype.blocksworkitem";
        public const string MentionsLinkCommandId = "com.ibm.team.workitem.linktype.textualReference";
        /// <summary>
        /// Holds the same identifier as MentionsLinkCommandId, so a comparison against either
        /// constant matches the same link type.
        /// </summary>
        public const string MentionedByLinkCommandId = "com.ibm.team.workitem.linktype.textualReference";        
        public const string ChangeSetsLinkCommandId = "com.ibm.team.filesystem.workitems.change_set";
        public const string ParentLinkCommandId = "com.ibm.team.workitem.linktype.parentworkitem";
        public const string MakeDuplicateId = "com.ibm.team.workitem.linktype.duplicateworkitem";
        public const string CopiedFromWorkItemId = "com.ibm.team.workitem.linktype.copiedworkitem";
        public const string ResolvesLinkCommandId = "com.ibm.team.workitem.linktype.resolvesworkitem";

        public const string RelatedArtifactCommandId = "com.ibm.team.workitem.linktype.relatedartifact";

        public const string SVNLinkTypeCommandId = "com.ibm.team.scm.svn.linkType.workItem";
        public const string AffectsPlanItem = "com.ibm.team.workitem.linktype.cm.affectsPlanItem"; 
        public const string UpdateBackLinks = "com.ibm.team.workitem.common.internal.updateBacklinks";        
    }
}
