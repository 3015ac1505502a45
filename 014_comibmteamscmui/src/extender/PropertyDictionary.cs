/*
 * A string-to-string dictionary of user properties whose ToString returns a fixed resource caption
 * instead of listing its entries.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using scm = com.ibm.team.scm;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
    public class PropertyDictionary : Dictionary<string, string>
    {
        public override string ToString()
        {
            return ScmUIResources.PROPERTIES_COLLECTION;
        }
    }
}
