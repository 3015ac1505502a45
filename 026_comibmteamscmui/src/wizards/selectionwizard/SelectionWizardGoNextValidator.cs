/*
 * Default Next check for selection wizard pages: Validate accepts with no message. Subclasses
 * override it and read PageToValidate, which SetWizadPageToValidate assigns.
 */
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.scm.ui.wizards.selectionwizard
{
    public class SelectionWizardGoNextValidator
    {
        public RTCPage PageToValidate { get; private set; }

        public virtual bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        public void SetWizadPageToValidate(RTCPage page)
        {
            PageToValidate = page;
        }
    }
}
