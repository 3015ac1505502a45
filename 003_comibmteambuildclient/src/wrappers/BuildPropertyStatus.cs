namespace com.ibm.team.build.client.wrappers
{
    /// <summary>
    /// Marks how a build property was changed relative to the value first loaded.
    /// </summary>
    public enum BuildPropertyStatus
    {
        ORIGINAL,
        ADD,
        DELETE,
        MODIFY,
        // The names that the property dialogs of the build UI give the same states.
        New = ADD,
        ADDED = ADD,
        Modified = MODIFY,
        MODIFIED = MODIFY,
        StatusEdited = MODIFY,
    }
}
