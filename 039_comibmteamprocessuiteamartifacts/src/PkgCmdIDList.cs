/*
 * Holds fixed numeric command IDs, grouped as cmdid and icmd names, for use as command identifiers
 * elsewhere in the package.
 */
namespace com.ibm.team.process.ui.teamartifacts
{
    static class PkgCmdIDList
    {
        /// <summary>
        /// These are const, so other code compiles these values into itself; after changing one,
        /// rebuild everything that uses it.
        /// </summary>
        public const uint cmdidTeamArtifactCommand = 0x100;
        public const uint cmdidTeamArtifactToolWindow = 0x101;
        public const uint cmdidFileBrowser = 0x102;
        public const uint cmdidFeedSupport = 0x103;
        public const uint cmdidRTCDebugLog = 0x105;
        public const uint cmdidTeamDashboardToolWindow = 0x106;
        public const uint cmdidTeamAdvisorToolWindow = 0x107;

        public const uint icmdAcceptTeamInvite = 0x102;
        public const uint icmdRTCHelp = 0x108;
        public const uint icmdOpenTeamArtifact = 0x109;
        public const uint icmdSubmitBug = 0x110;
        public const uint icmdAskQuestion = 0x111;
        public const uint icmdAboutRTC = 0x112;
    };
}
