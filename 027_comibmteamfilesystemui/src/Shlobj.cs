namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// Sizes of the native shell structures (shlobj.h) that Icons marshals.
    /// </summary>
    internal static class Shlobj
    {
        /// <summary>
        /// The length of a native path buffer, in characters.
        /// </summary>
        public const int MAX_PATH = 260;
    }
}
