namespace com.ibm.team.foundation.ui.annotation
{
    /// <summary>
    /// Helper class that exposes the command IDs used across VS Package.
    /// </summary>
    internal static class PkgCmdIDList
    {
        //commands
        public const uint cmdidDecorateFile = 0x100;
    };
}
