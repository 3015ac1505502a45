/*
 * Declares a receiver of byte arrays that returns a Boolean and hands back an exception.
 */
using System;

namespace com.ibm.team.foundation.core.operationrunner
{
    public interface IBytesReporter
    {
        Boolean ReportBytes(byte[] bytes, out Exception exp);
    }
}
