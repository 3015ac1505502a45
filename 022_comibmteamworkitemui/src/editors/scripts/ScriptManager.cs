using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.workitem.ui.editors.scripts
{
    /// <summary>
    /// Runs the scripts of attribute validators and value providers in a page hosted by a
    /// browser: calls made before the page has loaded wait until the page reports that it is
    /// ready (ScriptingMediatorObject.OnSuccessfulPageLoad); the page reports validation results
    /// by attribute id.
    /// </summary>
    public class ScriptManager
    {
        private readonly WebBrowser browser;
        private readonly Queue<KeyValuePair<string, object[]>> pendingCalls = new Queue<KeyValuePair<string, object[]>>();
        private readonly Dictionary<string, string> validationResults = new Dictionary<string, string>();
        private bool pageLoaded;

        public ScriptManager(WebBrowser browser)
        {
            this.browser = browser;
            browser.ObjectForScripting = new ScriptingMediatorObject(this);
        }

        /// <summary>Raised with the attribute id when the page reports a validation result.</summary>
        public event EventHandler<ScriptValidationEventArgs> ValidationResultReceived;

        /// <summary>Calls the page's script function now, or once the page has loaded.</summary>
        public void InvokeScript(string functionName, params object[] args)
        {
            lock (pendingCalls)
            {
                if (!pageLoaded)
                {
                    pendingCalls.Enqueue(new KeyValuePair<string, object[]>(functionName, args));
                    return;
                }
            }
            Invoke(functionName, args);
        }

        /// <summary>The last validation result the page reported for the attribute (null: none).</summary>
        public string GetValidationResult(string attributeId)
        {
            lock (validationResults)
            {
                string result;
                return validationResults.TryGetValue(attributeId, out result) ? result : null;
            }
        }

        /// <summary>The page has loaded: the calls that waited run now.</summary>
        public void OnCalltoInvokeScript()
        {
            List<KeyValuePair<string, object[]>> calls;
            lock (pendingCalls)
            {
                pageLoaded = true;
                calls = new List<KeyValuePair<string, object[]>>(pendingCalls);
                pendingCalls.Clear();
            }
            foreach (KeyValuePair<string, object[]> call in calls)
            {
                Invoke(call.Key, call.Value);
            }
        }

        /// <summary>The page reports the result of validating the attribute's value.</summary>
        public void ValidationResultPostExecution(string id, string value)
        {
            lock (validationResults)
            {
                validationResults[id] = value;
            }
            EventHandler<ScriptValidationEventArgs> handler = ValidationResultReceived;
            if (handler != null)
            {
                handler(this, new ScriptValidationEventArgs(id, value));
            }
        }

        private void Invoke(string functionName, object[] args)
        {
            try
            {
                browser.InvokeScript(functionName, args);
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "ScriptManager: the script " + functionName + " failed: " + e.Message);
            }
        }
    }

    /// <summary>A validation result of the script page: the attribute id and the result.</summary>
    public class ScriptValidationEventArgs : EventArgs
    {
        public ScriptValidationEventArgs(string attributeId, string result)
        {
            AttributeId = attributeId;
            Result = result;
        }

        public string AttributeId { get; private set; }

        public string Result { get; private set; }
    }
}
