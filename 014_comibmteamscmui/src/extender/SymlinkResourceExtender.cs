/*
 * Exposes a resource's symbolic link properties to COM as a ResourceExtender, grouped under a Jazz
 * category with a localized display name.
 */
namespace com.ibm.team.scm.ui.extender
{
    using com.ibm.team.scm.ui.itemssources;
    using com.ibm.team.scm.ui.jazzproperties;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None means COM clients see only the implemented interfaces, such as
    /// ISymlinkResourceExtender.
    /// </summary>
    [ComVisible(true), Guid("CAB1A468-FC2E-4904-BD2B-A2A2085434F3"), ClassInterface(ClassInterfaceType.None)]
    public class SymlinkResourceExtender : ResourceExtender, ISymlinkResourceExtender
    {
        // Methods
        public SymlinkResourceExtender()
        {
        }

        public SymlinkResourceExtender(ResourcePropertyData resourcePropertiesDto) : base(resourcePropertiesDto)
        {
        }

        // Properties
        [GlobalCategory("Jazz"), GlobalDisplayName("SYMBOLIC_LINK_PROPERTIES")]
        public SymlinkProperties SymlinkProperties
        {
            get
            {
                // Nothing is cached, and each read wraps this extender and the DTO it holds at
                // that moment.
                return new SymlinkProperties(this, this.DTO);
            }
        }
    }
}
