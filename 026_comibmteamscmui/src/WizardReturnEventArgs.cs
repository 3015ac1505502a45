/*
 * Immutable pair of a WizardResult and an untyped payload that wizard pages hand back on finish or
 * cancel; both are set once in the constructor and are read-only.
 */
using System;
using System.Linq;

/**
 *  Data object capturing return data from a wizard.
 *  
 */

namespace com.ibm.team.scm.ui
{
    public class WizardReturnEventArgs
    {
        private WizardResult result;
        private Object data;

        public WizardReturnEventArgs(WizardResult result, Object data)
        {
            this.result = result;
            this.data = data;
        }

        public WizardResult Result
        {
            get
            {
                return result;
            }
        }

        public Object Data
        {
            get
            {
                return data;
            }
        }
    }
}
