// 014's property-extender files are built in this library (see ScmUILibrary.csproj); their
// resource texts are this library's.
global using ScmUIResources = com.ibm.team.scm.ui.resources.SCMUILibraryResources;

namespace com.ibm.team.scm.ui.extender
{
    /// <summary>
    /// Category of a property in the properties window, looked up in the localized resources and
    /// falling back to the given name.
    /// </summary>
    internal class GlobalCategoryAttribute : System.ComponentModel.CategoryAttribute
    {
        public GlobalCategoryAttribute(string category) : base(category) { }

        protected override string GetLocalizedString(string value)
        {
            return ScmUIResources.ResourceManager.GetString(value) ?? base.GetLocalizedString(value);
        }
    }
}
