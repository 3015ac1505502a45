using System.Text;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
    /// <summary>
    /// Display name that is looked up in the localized resources, falling back to the given name.
    /// </summary>
    internal class GlobalDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public GlobalDisplayNameAttribute(string displayName) : base(displayName) { }

        public override string DisplayName
        {
            // DisplayNameValue is both the name given to the constructor and the resource key. A
            // missing key gives null, so the plain name is shown.
            get { return ScmUIResources.ResourceManager.GetString(DisplayNameValue) ?? base.DisplayName; }
        }
    }
}
