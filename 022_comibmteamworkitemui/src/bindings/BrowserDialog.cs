/*
 * Shows a web page in a WPF browser control that fills a dock panel; when saving is allowed, a
 * save button is docked at the bottom. show checks that the URL is absolute, navigates to it and
 * then blocks in the modal dialog, and every navigation copies the page's address into the window
 * title. Saving reads the live page markup back through a script call and writes it as UTF-8 to a
 * file the user picks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.bindings
{
    /// <summary>
    /// Shows a page of the repository (an HTML export of a query's work items) in a browser
    /// window; with saving allowed, a button saves the page as an HTML file.
    /// </summary>
    public class BrowserDialog : RTCDialog
    {
        private readonly WebBrowser browser = new WebBrowser();

        public BrowserDialog(bool allowSave)
        {
            Width = 900;
            Height = 650;
            DockPanel panel = new DockPanel { LastChildFill = true };
            if (allowSave)
            {
                Button save = new Button { Content = WorkItemUIResources.BrowserDialog_SaveAs, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 80 };
                save.Click += delegate { SavePage(); };
                DockPanel.SetDock(save, Dock.Bottom);
                panel.Children.Add(save);
            }
            // The browser is added after the button because LastChildFill gives the last child the
            // remaining space; added first, it would be docked and the button would fill the
            // window.
            panel.Children.Add(browser);
            Content = panel;
            browser.Navigated += delegate(object sender, System.Windows.Navigation.NavigationEventArgs e)
            {
                if (e.Uri != null)
                {
                    Title = e.Uri.AbsoluteUri;
                }
            };
        }

        /// <summary>Shows the page at the URL, modal; returns when the window is closed.</summary>
        public void show(string url)
        {
            Uri uri;
            // A null, empty or relative URL such as "page.html" returns here, so no window is
            // shown at all.
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return;
            }
            // Navigation starts before the modal call, because ShowModalDialog does not return
            // until the window is closed.
            browser.Navigate(uri);
            ShowModalDialog();
        }

        private void SavePage()
        {
            string html;
            try
            {
                // Any exception from the script call, for example when no document is loaded yet,
                // is traced as a warning and the save is dropped; a result that is not a string
                // gives null and ends the save quietly.
                html = browser.InvokeScript("eval", new object[] { "document.documentElement.outerHTML" }) as string;
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "BrowserDialog: the page could not be read: " + e.Message);
                return;
            }
            if (html == null)
            {
                return;
            }
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { Filter = WorkItemUIResources.BrowserDialog_HtmlFilter, DefaultExt = ".html" };
            // ShowDialog returns a nullable bool, so cancel (false) and null both skip writing; an
            // existing file of that name is overwritten.
            if (dialog.ShowDialog(this) == true)
            {
                File.WriteAllText(dialog.FileName, html, Encoding.UTF8);
            }
        }
    }
}
