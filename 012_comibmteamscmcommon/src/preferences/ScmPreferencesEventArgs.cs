/*
 * Event data naming which SCM preference changed and its new boolean value; both are fixed when
 * the object is built.
 */
using System;

namespace com.ibm.team.scm.common.preferences
{
    public class ScmPreferencesEventArgs : EventArgs
    {
        public ScmPreferenceType PreferenceType { get; private set; }
        
        public bool Value { get; private set; }

        public ScmPreferencesEventArgs(ScmPreferenceType preferenceType, bool value)
        {
            PreferenceType = preferenceType;
            Value = value;
        }
    }
}
