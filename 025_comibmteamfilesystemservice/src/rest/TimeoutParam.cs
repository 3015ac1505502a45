using com.ibm.team.filesystem.client.rest.parameters;

namespace com.ibm.team.filesystem.service.rest
{
    /// <summary>
    /// Inactivity timeout wrapper. Its value is in milliseconds.
    /// </summary>
    public class TimeoutParam : IValidatingParameterWrapper
    {
        // field is type long for backward compatibility; number is meaningful using time unit of milliseconds
        public long millisOfInactivityBeforeShutdown;
    }
}
