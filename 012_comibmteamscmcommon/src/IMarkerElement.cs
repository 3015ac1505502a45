namespace com.ibm.team.scm.common
{
    /// <summary>
    /// <code>IMarkerElement</code> is the interface for text annotation markers.</summary>
    public interface IMarkerElement
    {
        /// <summary>
        /// Return the element id.
        /// </summary>
        /// <returns>The element id.</returns>
        string GetElementId();
    }
}
