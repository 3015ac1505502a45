namespace com.ibm.team.foundation.notificationframework.alerts {
    /// <summary>
    /// Told when an alert joins a pop-up that is already there.
    /// </summary>
    public interface IInfoPopChangeListener {
        void EventAdded();
    }
}
