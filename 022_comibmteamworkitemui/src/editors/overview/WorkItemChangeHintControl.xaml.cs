/*
 * Shows a clickable hint text and passes clicks on to a delegate supplied by the caller. The
 * control starts collapsed. ShowHint sets the text, tooltip and callback, then makes the control
 * visible. HideHint clears the text and callback and collapses the control. A click invokes
 * whichever delegate ShowHint stored last, and any exception is traced as a warning instead of
 * being thrown further.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;

namespace com.ibm.team.workitem.ui.editors.overview {
    /// <summary>
    /// Interaction logic for WorkItemChangeHintControl.xaml
    /// </summary>
    public partial class WorkItemChangeHintControl : UserControl {
        Delegate callBackMethod;

        public WorkItemChangeHintControl() {
            InitializeComponent();
            this.Visibility = System.Windows.Visibility.Collapsed;
            callBackMethod = null;

        }
        
        private void OnClick_workItemChangeHint(object sender, RoutedEventArgs e)
        {
            try{
                if (callBackMethod != null)
                {
                    // DynamicInvoke passes the control itself as the only argument, so the
                    // delegate must take one compatible parameter, or the call throws into the
                    // catch below.
                    callBackMethod.DynamicInvoke(new object[] {this});
                }
            }
            catch (Exception ex){
                RTCTrace.Msg(TraceLevel.Warning, "Error Calling callback: " + ex);
            }
        }

        public void ShowHint(string hint, string toolTip, Delegate callBack) {
            
            // Clearing first makes a repeated ShowHint replace the old text instead of appending
            // to it.
            workItemChangeHint.Inlines.Clear();
            workItemChangeHint.Inlines.Add(new Run(hint));
            workItemChangeHint.ToolTip = toolTip;
            callBackMethod = callBack;
            this.Visibility = System.Windows.Visibility.Visible;
        }

        public void HideHint() {
            workItemChangeHint.Inlines.Clear();
            callBackMethod = null;
            this.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
