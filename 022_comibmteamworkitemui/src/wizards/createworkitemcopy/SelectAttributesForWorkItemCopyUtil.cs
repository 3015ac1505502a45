/*
 * Decides which work item attributes can be picked when copying a work item. Built-in attributes
 * are recognised only by their id in a fixed list. Any other attribute goes through an ordered
 * chain of checks on its id, attribute type id and flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.wizards.createworkitemcopy {
    public class SelectAttributesForWorkItemCopyUtil {

        /// <summary>
        /// Ids of built-in attributes counted as supported. IsSupportedPredefinedAttributeType
        /// checks only this list.
        /// </summary>
        private static readonly List<string> SupportedBuiltInAttributes = new List<string> { 
            "dueDate",
            "duration",
            "category",
            "foundIn",
            "owner",
            "target",
            "internalTags",
            "internalPriority",
            "internalSeverity",
            "timeSpent",
            "correctedEstimate"
        };

        /// <summary>
        /// Ids that neither check accepts, so "summary" or "id" is never offered through either
        /// path.
        /// </summary>
        private static readonly List<string> DefaultFilteredAttributes = new List<string> {
            "summary",
            "description",
            "id",
            "modifiedBy",
            "modified",
            "creator",
            "creationDate",
            "resolutionDate",
            "resolver",
            "internalSubscriptions",
            "internalApprovals",
            "internalResolution",
            "internalState",
            "projectArea",
            "workItemType",
            "internalComments"
        };

        private static readonly List<string> SupportedCustomAttributes = new List<string>{
            "wiki",
            "contributor",
            "contributorList",
        };

        private const String CustomAttribute = "customAttribute";

        /// <summary>
        /// Order matters here. An id in either fixed list returns false first, so "owner" is
        /// rejected even when IsEnumeration is true. After that, enumeration or bulk-editable
        /// attributes pass whatever their type. Only the remaining attributes are judged by type
        /// id. Example: a type "wiki" that is neither enumeration nor bulk-editable reaches the
        /// last list and passes.
        /// </summary>
        public static bool IsSupportedCustomAttributeType(AttributeDTO attributeTypeIdentifier) {
            if (SupportedBuiltInAttributes.Contains(attributeTypeIdentifier.Id) || DefaultFilteredAttributes.Contains(attributeTypeIdentifier.Id)) {
                return false;
            }
            // The plain "customAttribute" type id is excluded before the enumeration and bulk-edit
            // checks.
            if (CustomAttribute.Equals(attributeTypeIdentifier.AttributeTypeId)) {
                return false;
            }
            if (attributeTypeIdentifier.IsEnumeration) {
                return true;
            }
            if (attributeTypeIdentifier.IsBulkEditable) {
                return true;
            }
            if (AttributeTypes.CUSTOM_ATTRIBUTE_TYPES.Contains(attributeTypeIdentifier.AttributeTypeId)) {
                return true;
            }
            if (SupportedCustomAttributes.Contains(attributeTypeIdentifier.AttributeTypeId)) {
                return true;
            }
            return false;
        }

        public static bool IsSupportedPredefinedAttributeType(String attributeTypeIdentifier) {
           return SupportedBuiltInAttributes.Contains(attributeTypeIdentifier);
        }
    }
}
