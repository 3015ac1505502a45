/*
 * Thrown with no message when no default editor is found.
 */
using System;

namespace com.ibm.team.scm.common.exceptions
{
    public class DefaultEditorNotFoundException: Exception
    {

        public DefaultEditorNotFoundException()
            : base()
        {
        }
    }
}
