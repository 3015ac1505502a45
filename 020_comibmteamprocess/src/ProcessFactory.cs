using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;

namespace com.ibm.team.process
{
    /// <summary>
    /// Hands out the process client of the platform.
    /// </summary>
    public static class ProcessFactory
    {
        public static IProcessClient GetProcessClient()
        {
            return ProcessClient.DefaultInstance;
        }
    }
}
