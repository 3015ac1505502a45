using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.ui.web
{
    /// <summary>
    /// The web page of an editor (for example the query editor) with a title line above it. The
    /// page and the editor talk in both directions: the page reports actions as a hint and a key
    /// (window.external.actionHint(hint, key); "dirty" marks the editor dirty, every hint goes to
    /// ActionHintListener), and the editor sends events and the trace level to the page (its
    /// script function rtcEditorEvent(message), when the page defines one). The browser runs in
    /// the IDE's process; the names of the members are those of the former out-of-process browser.
    /// </summary>
    public class OutOfProcessWebBrowserControl : UserControl
    {
        private const string DIRTY_HINT = "dirty";
        private const string EDITOR_EVENT_FUNCTION = "rtcEditorEvent";
        private readonly TextBlock titleBlock = new TextBlock { Margin = new Thickness(5), FontWeight = FontWeights.Bold };
        private readonly WebBrowser browser = new WebBrowser();

        public OutOfProcessWebBrowserControl()
        {
            DockPanel panel = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(titleBlock, Dock.Top);
            panel.Children.Add(titleBlock);
            panel.Children.Add(browser);
            Content = panel;
            browser.ObjectForScripting = new ScriptingBridge(this);
            browser.Navigated += delegate(object sender, System.Windows.Navigation.NavigationEventArgs e)
            {
                if (e.Uri != null)
                {
                    CurrentUri = e.Uri.AbsoluteUri;
                }
            };
        }

        /// <summary>The editor that shows the page (made dirty by the page's "dirty" hint).</summary>
        public RtcEditViewController Controller { get; set; }

        /// <summary>The kind of page (e.g. "query"), sent with every event to the page.</summary>
        public string contextId;

        /// <summary>The page's address (the last one navigated to).</summary>
        public string CurrentUri { get; private set; }

        /// <summary>Called with each action the page reports: the hint and the key holding its data.</summary>
        public Action<string, string> ActionHintListener { get; set; }

        /// <summary>The last trace level sent to the page.</summary>
        public TraceLevel PageTraceLevel { get; private set; }

        public void SetTitleText(string title)
        {
            titleBlock.Text = title ?? string.Empty;
        }

        /// <summary>Shows the page at the URL.</summary>
        public void SetWebUrl(string url)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return;
            }
            CurrentUri = uri.AbsoluteUri;
            browser.Navigate(uri);
        }

        /// <summary>Sends an editor event (e.g. Save, Close) to the page.</summary>
        public void WriteEditorEventOnPipeStream(string message)
        {
            SendToPage(string.IsNullOrEmpty(contextId) ? message : "context=" + contextId + "," + message);
        }

        /// <summary>Sends the trace level to the page, which logs at that level.</summary>
        public void CommunicateLogLevelToExternalProcess(TraceLevel level)
        {
            PageTraceLevel = level;
            SendToPage("logLevel=" + level);
        }

        private void SendToPage(string message)
        {
            if (browser.Document == null)
            {
                return;
            }
            try
            {
                browser.InvokeScript(EDITOR_EVENT_FUNCTION, new object[] { message });
            }
            catch (Exception e)
            {
                // The page defines no handler for editor events.
                RTCTrace.Msg(TraceLevel.Verbose, "OutOfProcessWebBrowserControl: the page took no editor event: " + e.Message);
            }
        }

        /// <summary>An action reported by the page.</summary>
        internal void OnActionHint(string hint, string key)
        {
            if (DIRTY_HINT.Equals(hint) && Controller != null)
            {
                Controller.RaisePageDirty(this, EventArgs.Empty);
            }
            Action<string, string> listener = ActionHintListener;
            if (listener != null)
            {
                listener(hint, key);
            }
        }

        /// <summary>The object the page reaches as window.external.</summary>
        [ComVisible(true)]
        public class ScriptingBridge
        {
            private readonly OutOfProcessWebBrowserControl owner;

            internal ScriptingBridge(OutOfProcessWebBrowserControl owner)
            {
                this.owner = owner;
            }

            public void actionHint(string hint, string key)
            {
                owner.OnActionHint(hint, key);
            }
        }
    }
}
