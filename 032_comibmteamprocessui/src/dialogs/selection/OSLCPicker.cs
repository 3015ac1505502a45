using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using com.ibm.team.foundation.json;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.ui.authentication
{
    /// <summary>
    /// Shows an OSLC delegated UI (a picker or creation dialog of another application) in a
    /// browser. The page answers with the OSLC "window name" protocol: when the user is done it
    /// sets window.name to the JSON result ({"oslc:results":[{"oslc:label","rdf:resource"}]}, or
    /// the 1.0 form {"results":[{"label","resource"}]}). The dialog then closes with OK and
    /// SelectedElements holds the chosen resources; an empty result closes it with Cancel.
    /// </summary>
    public class OSLCPicker : RTCDialog
    {
        private const string WINDOW_NAME_PROTOCOL = "#oslc-core-windowName-1.0";
        private const string RESPONSE_PREFIX = "oslc-response:";
        private readonly WebBrowser browser = new WebBrowser();

        /// <summary>One chosen resource: its URL and label.</summary>
        public class PickerResult
        {
            public PickerResult(string url, string label)
            {
                URL = url;
                Label = label;
            }

            public string URL { get; private set; }

            public string Label { get; private set; }
        }

        public OSLCPicker(DependencyObject parent, string title, int width, int height)
            : base(parent)
        {
            Title = title;
            Width = width > 0 ? width + 20 : 600;
            Height = height > 0 ? height + 40 : 500;
            Content = browser;
            browser.LoadCompleted += OnLoadCompleted;
        }

        /// <summary>The chosen resources (null until the page has answered).</summary>
        public List<PickerResult> SelectedElements { get; private set; }

        /// <summary>Shows the delegated UI at the URL, modal; returns when the dialog closes.</summary>
        public void ShowPicker(string pickerUrl)
        {
            if (string.IsNullOrEmpty(pickerUrl))
            {
                return;
            }
            string url = pickerUrl.Contains("#") ? pickerUrl : pickerUrl + WINDOW_NAME_PROTOCOL;
            browser.Navigate(new Uri(url));
            ShowModalDialog();
        }

        private void OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            string windowName = null;
            try
            {
                windowName = browser.InvokeScript("eval", new object[] { "window.name" }) as string;
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Verbose, "OSLCPicker: window.name not readable: " + ex.Message);
            }
            List<PickerResult> results;
            if (TryParseResponse(windowName, out results))
            {
                SelectedElements = results;
                CloseWith(results.Count > 0);
            }
        }

        /// <summary>
        /// Reads an OSLC window-name response; false when the text is no response (the page is
        /// still being used).
        /// </summary>
        public static bool TryParseResponse(string text, out List<PickerResult> results)
        {
            results = null;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string json = text.StartsWith(RESPONSE_PREFIX, StringComparison.Ordinal) ? text.Substring(RESPONSE_PREFIX.Length) : text;
            if (!json.TrimStart().StartsWith("{", StringComparison.Ordinal))
            {
                return false;
            }
            JSONObject response;
            try
            {
                response = JSONObject.Parse(new StringReader(json)) as JSONObject;
            }
            catch (Exception)
            {
                return false;
            }
            if (response == null)
            {
                return false;
            }
            JSONArray items = (response.Get("oslc:results") ?? response.Get("results")) as JSONArray;
            if (items == null)
            {
                return false;
            }
            results = new List<PickerResult>();
            foreach (object item in items)
            {
                JSONObject resource = item as JSONObject;
                if (resource == null)
                {
                    continue;
                }
                string url = (resource.Get("rdf:resource") ?? resource.Get("resource")) as string;
                string label = (resource.Get("oslc:label") ?? resource.Get("label")) as string;
                if (!string.IsNullOrEmpty(url))
                {
                    results.Add(new PickerResult(url, string.IsNullOrEmpty(label) ? url : label));
                }
            }
            return true;
        }
    }
}
