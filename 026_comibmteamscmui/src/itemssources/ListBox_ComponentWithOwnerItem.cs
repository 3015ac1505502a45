/*
 * Wraps a component id and name for display, appending the owner in parentheses when one is set;
 * OwnerId and Visibility are only carried along.
 */
using com.ibm.team.repository.client;

namespace com.ibm.team.scm.ui.itemssources
{
    public class ListBox_ComponentWithOwnerItem
    {
        /// <summary>
        /// Argument 2 is the LRM mark, placed after the space and before the parenthesis. For name
        /// "Docs" and owner "ops" the result is "Docs", a space, the mark, then "(ops)".
        /// </summary>
        private const string COMPONENT_WITH_OWNER_FORMAT = "{0} {2}({1})";
        private const char LRM = '\u200E';

        private string name;
        private string componentId;

        public ListBox_ComponentWithOwnerItem(string componentId, string componentName)
        {
            this.name = componentName;
            this.componentId = componentId;
        }

        public string Name 
        {
            get
            {
                // A null or empty Owner yields the bare name; the text is rebuilt on every read.
                if (string.IsNullOrEmpty(Owner))
                {
                    return this.name;
                }
                else
                {
                    //To maintain the parenthesis structure irrespective of User locale
                    return string.Format(COMPONENT_WITH_OWNER_FORMAT, this.name, Owner, LRM);
                }
            }
        }

        public string Owner { get; set; }

        public string OwnerId { get; set; }

        public string Visibility { get; set; }

        public string ComponentId 
        {
            get
            {
                return this.componentId;
            }
        }
    }
}
