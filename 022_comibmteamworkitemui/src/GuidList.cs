/*
 * Holds the GUID identifiers for the package, its command sets and the persisted tool window. Each
 * one is kept both as a string constant and as a parsed Guid.
 */
using System;

namespace com.ibm.team.workitem.ui {
    static class GuidList {
        /// <summary>
        /// String forms are const so they can be used as attribute arguments, as the tool window's
        /// Guid attribute does.
        /// </summary>
        public const string guidWorkItemUIPkgString = "63043b71-700b-41eb-86cb-0a43de6aa566";
        public const string guidWorkItemUICmdSetString = "5b0c91a0-6857-44bf-974c-fb21510a5c0b";
        public const string guidToolWindowPersistanceString = "49e2dbb0-e17f-466d-ad89-22c0f65c7774";
        public const string guidWorkItemWebUICmdSetString = "2357b4fb-5ab2-46cc-bf65-72f0744fdb28";
        public const string guidActiveWorkItemCmdSetString = "AAAEEF80-73D4-4f74-854E-1888E7D6E73A";

        /// <summary>
        /// Parsed once, when the class is first used. Guid parsing ignores case, so the upper-case
        /// last string parses the same way as the others.
        /// </summary>
        public static readonly Guid guidWorkItemUIPkg = new Guid(guidWorkItemUIPkgString);
        public static readonly Guid guidWorkItemUICmdSet = new Guid(guidWorkItemUICmdSetString);
        public static readonly Guid guidToolWindowPersistance = new Guid(guidToolWindowPersistanceString);
        public static readonly Guid guidWorkItemWebUICmdSet = new Guid(guidWorkItemWebUICmdSetString);
        public static readonly Guid guidActiveWorkItemCmdSet = new Guid(guidActiveWorkItemCmdSetString);
     }
}
