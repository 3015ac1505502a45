/*
 * Declares a dual COM interface that exposes a resource's symbolic link properties and is
 * implemented by SymlinkResourceExtender.
 */
namespace com.ibm.team.scm.ui.extender
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using com.ibm.team.scm.ui.jazzproperties;

    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISymlinkResourceExtender
    {
        // Properties
        SymlinkProperties SymlinkProperties { get; }
    }
}
