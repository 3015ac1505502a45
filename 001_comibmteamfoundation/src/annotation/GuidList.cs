/*
 * Holds the package, command-set and marker GUIDs as string constants, plus Guid values parsed
 * from the package and command-set strings. The marker and service strings match the Guid
 * attributes on the text marker, the text-marker service and the color-provider interface.
 */
using System;

namespace com.ibm.team.foundation.annotation
{
    internal static class GuidList
    {
        //Annotation Attribute Marker GUID: 6F05982A-DE27-4ca1-8727-284CAF510EC4
        public const string guidAnnotation4PkgString = "b249be1a-f6e5-4da1-b55c-da1fe4fa8b30";
        public const string guidAnnotation4CmdSetString = "1248e799-7523-4c33-807c-f83cb45ffa02";
        public const string guidAnnotationTextMarker = "6F05982A-DE27-4ca1-8727-284CAF510EC4";
        public const string guidTextMarkerService = "EB8CEAC1-21C7-4905-9981-014A1ED433CA";
        public const string guidColorMarkerService = "A9110FD5-3E8B-4df5-8E02-AB0D7ACD6AD7";

        public static readonly Guid guidAnnotation4Pkg = new Guid(guidAnnotation4PkgString );
        public static readonly Guid guidAnnotation4CmdSet = new Guid( guidAnnotation4CmdSetString );
    };
}
