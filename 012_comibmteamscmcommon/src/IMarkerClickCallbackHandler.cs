namespace com.ibm.team.scm.common
{
    /// <summary>
    /// <code>IMarkerClickCallbackHandler</code> is a handler to call back when the marker is clicked.</summary>
    public interface IMarkerClickCallbackHandler
    {
        /// <summary>
        /// Handle the callback for the specified marker.
        /// </summary>
        /// <param name="marker">The marker under which the mouse is clicked.</param>
        void HandleCallBack(IMarkerElement marker);
    }
}
