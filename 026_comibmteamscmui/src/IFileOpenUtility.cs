namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// Opens a local file in the host's editor; the package that hosts this library sets one in
    /// ScmClientUIEnvironment.
    /// </summary>
    public interface IFileOpenUtility
    {
        void OpenFile(string path);
    }
}
