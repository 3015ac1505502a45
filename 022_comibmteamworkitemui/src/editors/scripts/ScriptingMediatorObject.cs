/*
 * Gives script code a COM-visible object whose calls pass the page-load and validation-result
 * notifications on to the ScriptManager given at construction.
 */
using System.Runtime.InteropServices;

namespace com.ibm.team.workitem.ui.editors.scripts {
    [ComVisible(true)]
    public class ScriptingMediatorObject {
        private ScriptManager scriptManager;

        public ScriptingMediatorObject(ScriptManager manager) {
            this.scriptManager = manager;
        }

        public void OnSuccessfulPageLoad(){
            scriptManager.OnCalltoInvokeScript();
        }

        public void CommunicateAgainToCHash(string id, string value) {
            
        }

        public void CommunicateOnValidationResult(string id, string value) {
            // Forwards id and value unchanged for the manager to handle.
            scriptManager.ValidationResultPostExecution(id, value);
        }

    }
}
