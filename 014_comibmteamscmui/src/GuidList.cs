using System;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// Several values here must match the identifiers registered with the IDE, so changing one
    /// breaks command and service lookup.
    /// </summary>
    public static class GuidList
    {
        /// <summary>
        /// Guid for the SccProvider Service
        /// </summary>
        public static readonly Guid guidSccProvider = new Guid("{A2A26E11-F0AF-4f12-A447-DCDBB6430F9B}");

        /// <summary>
        /// Guid for the SccProviderService identifier used by the IDE while we need to provider a new service, which is the same
        /// thing as the guidSccProvider
        /// </summary>
        public static readonly Guid guidSccProviderService = new Guid("{A69D9113-A241-4239-9261-C3923CB03B97}");

        /// <summary>
        /// Guid for the SccProvider Package
        /// </summary>
        public static readonly Guid guidSccProviderPkg = new Guid("{AC8810C5-F6E7-4145-83AA-FDFFF6F5506D}");

        /// <summary>
        /// Guid for the SccProvider CommandSet
        /// </summary>
        public static readonly Guid guidSccProviderCmdSet = new Guid("{A52E84A7-1E8D-4973-8408-31A7C8BE9ED4}");

        /// <summary>
        /// Guid for the Filesystem Client CommandSet
        /// </summary>
        public static readonly Guid guidFilesystemClientCmdSet = new Guid(guidFilesystemClientCmdSetString);

        /// <summary>
        /// Guid for the Scm UI HistoryView CommandSet
        /// </summary>
        public static readonly Guid guidScmUIHistoryViewCmdSet = new Guid(guidScmUIHistoryViewCmdSetString);

        /// <summary>
        /// Guid for the Change Set Explorer CommandSet
        /// </summary>
        public static readonly Guid guidChangeSetExplorerCmdSet = new Guid(guidChangeSetExplorerCmdSetString);
                
        /// <summary>
        /// Guid for the Repository File Browser CommandSet
        /// </summary>
        public static readonly Guid guidRepositoryFileBrowserCmdSet = new Guid(guidRepositoryFileBrowserCmdSetString);

        /// <summary>
        /// Filesystem Client Command Set Guid
        /// </summary>
        public const string guidFilesystemClientCmdSetString = "3158de49-cbfb-40d6-a76a-af361e85e57c";

        /// <summary>
        /// Scm UI HistoryView Command Set Guid
        /// </summary>
        public const string guidScmUIHistoryViewCmdSetString = "26a7e559-6baa-4500-801d-7c607aa6bf22";

        /// <summary>
        /// Change Set Explorer Command Set Guid
        /// </summary>
        public const string guidChangeSetExplorerCmdSetString = "56187b21-a063-4406-bc7b-57f443d1e979";

        /// <summary>
        /// Repository File Browser Command Set Guid
        /// </summary>
        public const string guidRepositoryFileBrowserCmdSetString = "335f7656-6f75-41f6-a60c-6008874545ab";

        /// <summary>
        /// Marker service to identify our ITextMarkers
        /// </summary>
        public const string guidTextMarkerService = "BE9AC792-DCDB-4fe1-BB1D-095553365420";

        /// <summary>
        /// We need a way to identify our own units of code
        /// </summary>
        public const string guidAnnotationTextMarker = "29EB72E9-95AA-4f14-A5EA-AD62A72EAF9D";
    }
}
