/*
 * Keeps the package and command-set GUIDs as string constants, and parses the command-set one into
 * a Guid.
 */
using System;

namespace com.ibm.team.foundation.annotation
{
    static class GuidList
    {
        /// <summary>
        /// Same value as the Guid attribute on TextMarkerPackage.
        /// </summary>
        public const string guidTextMarkerPkgString = "e9e257ab-a25b-4119-92a4-71d449f6bb3b";
        public const string guidTextMarkerCmdSetString = "f79a1d09-a9da-4d61-affa-b6ea2da17656";

        public static readonly Guid guidTextMarkerCmdSet = new Guid(guidTextMarkerCmdSetString);
    };
}
