using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.dtos;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.util
{
    /// <summary>
    /// Asks how the selected files are to be ignored: by their names or by their extensions,
    /// in their folders only or below them too. NewPatterns are the rules that the choice makes,
    /// each kept in the .jazzignore file of the file's folder.
    /// </summary>
    public class IgnoreListWindow : RTCDialog
    {
        private readonly string sandbox;
        private readonly string[] files;
        private readonly RadioButton byName = new RadioButton { IsChecked = true, Margin = new Thickness(0, 4, 0, 0) };
        private readonly RadioButton byExtension = new RadioButton { Margin = new Thickness(0, 4, 0, 0) };
        private readonly CheckBox recursive = new CheckBox { Margin = new Thickness(0, 8, 0, 0) };

        /// <summary>
        /// For files below the share root, a folder directly inside the sandbox.
        /// </summary>
        public IgnoreListWindow(string shareRoot, string[] files)
            : this(Path.GetDirectoryName(shareRoot), shareRoot, files)
        {
        }

        public IgnoreListWindow(string sandbox, string shareDir, string[] files)
        {
            this.sandbox = sandbox;
            this.files = files;
            Title = SCMUILibraryResources.IgnoreTitle;
            SizeToContent = SizeToContent.WidthAndHeight;
            byName.Content = String.Join(", ", files.Select(Path.GetFileName).ToArray());
            byExtension.Content = String.Join(", ", files.Select(f => "*" + Path.GetExtension(f)).Distinct().ToArray());
            byExtension.IsEnabled = files.All(f => Path.GetExtension(f).Length > 0);
            recursive.Content = SCMUILibraryResources.ResourceManager.GetString("IGNORE_RECURSIVE");
            DialogButtonPanel buttons = new DialogButtonPanel();
            buttons.SetActionHandler(this);
            StackPanel panel = new StackPanel { Margin = new Thickness(8), MaxWidth = 500 };
            panel.Children.Add(new TextBlock { Text = SCMUILibraryResources.IgnoreWarningMessage, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(byName);
            panel.Children.Add(byExtension);
            panel.Children.Add(recursive);
            panel.Children.Add(buttons);
            Content = panel;
            NewPatterns = new List<Pattern>();
            IgnoredFiles = new List<string>();
        }

        /// <summary>The rules chosen, once the dialog is confirmed.</summary>
        public IList<Pattern> NewPatterns { get; private set; }

        /// <summary>The files that the rules ignore.</summary>
        public IList<string> IgnoredFiles { get; private set; }

        public void ParentToWin32Window()
        {
            WPFUtil.ParentToWin32Window(this);
        }

        public override void PerformAction()
        {
            NewPatterns = IgnoreUnignoreUtility.PatternsFor(sandbox, files, byExtension.IsChecked == true, recursive.IsChecked == true);
            IgnoredFiles = new List<string>(files);
            base.PerformAction();
        }
    }

    /// <summary>
    /// Lists the ignore rules of the .jazzignore files that keep the selected files out of
    /// source control; IgnoreRuleList are the ones the user chose to remove.
    /// </summary>
    public class UnIgnoreListWindow : RTCDialog
    {
        private readonly ListBox rules = new ListBox { SelectionMode = SelectionMode.Multiple, MinHeight = 120, MinWidth = 300 };

        public UnIgnoreListWindow(string sandbox, string shareDir, string[] files)
        {
            Title = SCMUILibraryResources.IgnoreTitle;
            SizeToContent = SizeToContent.WidthAndHeight;
            foreach (JazzIgnoreRuleDTO rule in IgnoreUnignoreUtility.RulesIgnoring(sandbox, shareDir, files))
            {
                rules.Items.Add(new ListBoxItem { Content = rule.Pattern + " (" + PathUtil.GetResourcePath(rule.Path) + ")", Tag = rule, IsSelected = true });
            }
            DialogButtonPanel buttons = new DialogButtonPanel();
            buttons.SetActionHandler(this);
            DockPanel panel = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(rules);
            Content = panel;
            IgnoreRuleList = new List<JazzIgnoreRuleDTO>();
        }

        public IList<JazzIgnoreRuleDTO> IgnoreRuleList { get; private set; }

        public override void PerformAction()
        {
            IgnoreRuleList = rules.Items.Cast<ListBoxItem>().Where(i => i.IsSelected).Select(i => (JazzIgnoreRuleDTO)i.Tag).ToList();
            base.PerformAction();
        }
    }
}
