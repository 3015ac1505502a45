namespace com.ibm.team.foundation.core.status
{
    /// <summary>
    /// The severity of a <see cref="Status"/>.
    /// </summary>
    public enum Severity
    {
        OK,
        INFO,
        WARNING,
        ERROR
    }
}
