/*
 * Builds the pages of the share wizard in code and chains them through WPF navigation. Each page
 * puts its body above Back, Next and Cancel. Next first stores the page's choice in the shared
 * WizardOutput, then navigates to a new page whose return is forwarded through this page's
 * OverrideOnReturn, so the outcome passes back to the first page. The stream page leads to the
 * project page when more than one root is shared, and every path then goes to ReviewIgnoresPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// A page of the share wizard built in code: its body above Back, Next and Cancel. Results
    /// of the pages after it are passed back through it.
    /// </summary>
    public abstract class ShareWizardPage : OverridePageFunction
    {
        protected readonly WizardInput wizardInput;
        protected readonly WizardOutput wizardOutput;
        /// <summary>
        /// Protected so subpages can enable or disable it as their choice changes; as a field
        /// initializer it exists before the constructor body runs.
        /// </summary>
        protected readonly Button NextButton = new Button { Margin = new Thickness(4), MinWidth = 75 };

        protected ShareWizardPage(WizardInput wizardInput, WizardOutput wizardOutput, UIElement body)
        {
            this.wizardInput = wizardInput;
            this.wizardOutput = wizardOutput;
            Button back = new Button { Content = SCMUILibraryResources.ResourceManager.GetString("BACK"), Margin = new Thickness(4), MinWidth = 75 };
            Button cancel = new Button { Content = SCMUILibraryResources.Cancel, Margin = new Thickness(4), MinWidth = 75, IsCancel = true };
            NextButton.Content = SCMUILibraryResources.ResourceManager.GetString("NEXT");
            // Back does nothing when the page is not hosted or has no earlier journal entry.
            back.Click += delegate { if (NavigationService != null && NavigationService.CanGoBack) NavigationService.GoBack(); };
            // Cancel ends with Canceled and no data, passed back through the same chain as any
            // other result.
            cancel.Click += delegate { OverrideOnReturn(new ReturnEventArgs<WizardReturnEventArgs>(new WizardReturnEventArgs(WizardResult.Canceled, null))); };
            NextButton.Click += delegate { GoNext(); };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(back);
            buttons.Children.Add(NextButton);
            buttons.Children.Add(cancel);
            DockPanel content = new DockPanel { Margin = new Thickness(10) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            content.Children.Add(buttons);
            // The buttons are added first and docked to the bottom, so the body, added last, fills
            // the space that is left.
            content.Children.Add(body);
            Content = content;
            // KeepAlive keeps this page instance in the navigation journal, so going Back returns
            // to it with its selections and with the handlers that forward its return.
            KeepAlive = true;
        }

        /// <summary>
        /// Takes the page's choice into the output and goes on: to the choice of projects when
        /// several roots are shared, else to the review of the ignores.
        /// </summary>
        protected virtual void GoNext()
        {
            // Only the stream page branches to project selection; the project page and any other
            // page go straight to the review of ignores.
            OverridePageFunction page = this is SelectStreamPage && wizardInput.ShareRoots != null && wizardInput.ShareRoots.Count > 1
                ? new SelectProjectsPage(wizardInput, wizardOutput)
                : new ReviewIgnoresPage(wizardInput, wizardOutput);
            // The next page's return is forwarded, so results pass back page by page to the first
            // one.
            page.OverrideReturn += delegate(object sender, ReturnEventArgs<WizardReturnEventArgs> e) { OverrideOnReturn(e); };
            NavigationService.Navigate(page);
        }
    }

    /// <summary>
    /// Picks the stream that the new workspace of the share starts from and flows to.
    /// </summary>
    public class SelectStreamPage : ShareWizardPage
    {
        private readonly WorkspaceStreamPicker picker;

        public SelectStreamPage(WizardInput wizardInput, WizardOutput wizardOutput)
            : this(wizardInput, wizardOutput, new WorkspaceStreamPicker())
        {
        }

        /// <summary>
        /// The private constructor receives the picker so the same instance can be both the body
        /// handed to the base and the field kept here.
        /// </summary>
        private SelectStreamPage(WizardInput wizardInput, WizardOutput wizardOutput, WorkspaceStreamPicker picker)
            : base(wizardInput, wizardOutput, picker)
        {
            this.picker = picker;
            picker.InitPicker(new WorkspaceStreamPickerDataContext(wizardOutput.Repository, false, true, false));
            // Next is enabled only while a stream is selected, and it starts disabled.
            picker.WorkspaceStreamSelected += delegate { NextButton.IsEnabled = picker.GetSelectedWorkspaceStream() != null; };
            picker.WorkspaceStreamUnselected += delegate { NextButton.IsEnabled = false; };
            NextButton.IsEnabled = false;
        }

        protected override void GoNext()
        {
            BasicWorkspaceDetails stream = picker.GetSelectedWorkspaceStream();
            // Without a selected stream nothing is stored and the page stays.
            if (stream == null)
            {
                return;
            }
            wizardOutput.SeedWorkspace = stream;
            base.GoNext();
        }
    }

    /// <summary>
    /// Picks which of the roots (projects) are shared.
    /// </summary>
    public class SelectProjectsPage : ShareWizardPage
    {
        private readonly ListBox roots;

        public SelectProjectsPage(WizardInput wizardInput, WizardOutput wizardOutput)
            : this(wizardInput, wizardOutput, new ListBox { SelectionMode = SelectionMode.Multiple, MinHeight = 200 })
        {
        }

        private SelectProjectsPage(WizardInput wizardInput, WizardOutput wizardOutput, ListBox roots)
            : base(wizardInput, wizardOutput, roots)
        {
            this.roots = roots;
            // Roots chosen before are preselected; without an earlier choice every root starts
            // selected.
            IList<string> selected = wizardInput.SelectedShareRoots ?? wizardInput.ShareRoots;
            foreach (string root in wizardInput.ShareRoots ?? new List<string>())
            {
                roots.Items.Add(new ListBoxItem { Content = root, Tag = root, IsSelected = selected != null && selected.Contains(root) });
            }
            // Next needs at least one selected root, and its first state follows the preselection.
            roots.SelectionChanged += delegate { NextButton.IsEnabled = roots.SelectedItems.Count > 0; };
            NextButton.IsEnabled = roots.SelectedItems.Count > 0;
        }

        protected override void GoNext()
        {
            // The selected roots are read from the items in list order through their Tag, and they
            // replace the root list in the output.
            wizardOutput.ShareRoots = roots.Items.Cast<ListBoxItem>().Where(i => i.IsSelected).Select(i => (string)i.Tag).ToList();
            base.GoNext();
        }
    }
}
