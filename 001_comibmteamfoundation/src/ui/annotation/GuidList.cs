using System;

namespace com.ibm.team.foundation.ui.annotation
{
    /// <summary>
    /// These strings must match the Guid attributes on TextMarkerPackage, AnnotationTextMarker and
    /// TextMarkerService exactly, or lookups by these constants stop matching the registered types.
    /// </summary>
    static class GuidList
    {
        /* DUPLICATIONS WITH packages.h! */
        /* This guid is also reepeated in TextMarkerPackage and AnnotationTextMarker */        
        /* This file contains guids that are used in assembly, while packages.h contains guids used for registration */
        public const string guidAnnotation4PkgString = "b249be1a-f6e5-4da1-b55c-da1fe4fa8b30";

        /* This guid is also reepeated in AnnotationTextMarker */
        public const string guidAnnotation4CmdSetString = "1248e799-7523-4c33-807c-f83cb45ffa02";        
        
        // NO LINT Guid is duplicated in packages.h
        public const string guidAnnotationTextMarker = "6F05982A-DE27-4ca1-8727-284CAF510EC4";

        /* These marker related ones aren't in packages.h */
        public const string guidTextMarkerService = "EB8CEAC1-21C7-4905-9981-014A1ED433CA";
        public const string guidColorMarkerService = "A9110FD5-3E8B-4df5-8E02-AB0D7ACD6AD7";
        
        /// <summary>
        /// Parsed once when the type is initialised; a malformed string throws at that point.
        /// </summary>
        public static readonly Guid guidAnnotation4Pkg = new Guid(guidAnnotation4PkgString);
        public static readonly Guid guidAnnotation4CmdSet = new Guid(guidAnnotation4CmdSetString);                
    };
}
