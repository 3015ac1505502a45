/*
 * Holds cmdidRTCBuilds, a constant unsigned command identifier with value 0x101.
 */
namespace com.ibm.team.build
{
    static class PkgCmdIDList
    {
        public const uint cmdidRTCBuilds = 0x101;
    }
}
