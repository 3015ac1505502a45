/*
 * Represents one named value of a work item attribute, such as a priority or severity, within one
 * project area working copy. Equality rests on the project area and the display name, and the hash
 * on the display name alone, so equal literals share a hash. CompareTo orders literals by the sort
 * ids that PresentationPropertiesMap returns for each attribute, and falls back to display names
 * when an id is missing.
 */
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.utils.editableProperties;
using System;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    public class Literal : IComparable
    {
        private readonly string identifier;
        private readonly string displayName;
        /// <summary>
        /// Attribute name, such as internalPriority or internalSeverity from the subclasses; it is
        /// read only in CompareTo to look up sort ids.
        /// </summary>
        private readonly string attributeName;
        private readonly Uri iconURL;
        private readonly ProjectAreaWorkingCopy projectArea;

        /// <summary>
        /// The attribute name comes second, before the display name, unlike the field order.
        /// </summary>
        public Literal(string identifier, string attributeName, string displayName, Uri iconURL, ProjectAreaWorkingCopy projectArea)
        {
            this.identifier = identifier;
            this.displayName = displayName;
            this.attributeName = attributeName;
            this.iconURL = iconURL;
            this.projectArea = projectArea;
        }

        public string Identifier
        {
            get { return identifier; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public Uri IconURL
        {
            get { return iconURL; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (GetType() != obj.GetType())
            {
                return false;
            }

            Literal literal = (Literal)obj;

            // Literals whose project areas differ under != are unequal even when their names
            // match; the identifier and icon are never compared.
            if(literal.projectArea != projectArea)
            {
                return false;
            }
            
            // This literal's display name must be non-null here, because Equals is called on it.
            return DisplayName.Equals(literal.DisplayName);
        }

        /// <summary>
        /// The hash is based on the display name, so it follows the display-name equality above.
        /// </summary>
        public override int GetHashCode()
        {
            return displayName == null ? 0 : displayName.GetHashCode();
        }

        /// <summary>
        /// The argument must be a Literal: another type fails the cast, and null fails at the first
        /// field access.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            Literal comparedLiteral = (Literal)obj;
            // Looks up the id of each display name under its own attribute and project area; the
            // code treats 0 as no id.
            int sortOnLiteral = PresentationPropertiesMap.GetId(this.projectArea, this.attributeName, this.displayName);
            int sortOnComparedLiteral = PresentationPropertiesMap.GetId(comparedLiteral.projectArea, comparedLiteral.attributeName, comparedLiteral.displayName);

            // Ids decide the order only when both are nonzero. For example, ids 2 and 5 give a
            // negative result, so this literal sorts first. If either id is 0, both literals are
            // ordered by name.
            if (sortOnLiteral != 0 && sortOnComparedLiteral != 0)
            {
                return sortOnLiteral.CompareTo(sortOnComparedLiteral);
            }

            // in case of undefined priority or severity, compare labels based on string comparism
            if (String.IsNullOrEmpty(this.displayName) && String.IsNullOrEmpty(comparedLiteral.displayName))
            {
                return 0;
            }
            // Null or empty names sort before named ones: 1 here puts this literal after the
            // nameless one.
            if (String.IsNullOrEmpty(comparedLiteral.displayName))
            {
                return 1;
            }
            if (String.IsNullOrEmpty(this.displayName))
            {
                return -1;
            }
            // string.CompareTo is culture-sensitive.
            return displayName.CompareTo(comparedLiteral.displayName);
        }
    }
}
