using System;

namespace com.ibm.team.process.ui.teamartifacts
{
    /// <summary>
    /// The command set of the package's commands (PkgCmdIDList); it must match the command table
    /// (TeamArtifactPackage.vsct). The string form is for attributes; the Guid is parsed from it.
    /// </summary>
    static class GuidList
    {
        public const string guidTeamArtifactCmdSetString = "9d61c845-05fd-41bd-a3ee-e859f9fa807c";

        public static readonly Guid guidTeamArtifactCmdSet = new Guid(guidTeamArtifactCmdSetString);
    }
}
