/*
 * Thrown with no message when a local file is not found.
 */
using System;

namespace com.ibm.team.scm.common.exceptions
{
    public class LocalFileNotFoundException : Exception
    {
        public LocalFileNotFoundException()
            : base()
        {
        }
    }
}
