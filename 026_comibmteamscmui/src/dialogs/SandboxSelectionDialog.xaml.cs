/*
 * Offers a sandbox path and each of its ancestors in a combo box, and on the action stores the
 * chosen entry in SelectedSandbox before running the base action.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.client;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.dialogs
{
    public partial class SandboxSelectionDialog
    {
        public String SelectedSandbox { get; private set; }

        public SandboxSelectionDialog(String sandbox)
        {
            InitializeComponent();
            ButtonPanel.SetActionHandler(this);
            AncestorComboBox.Items.Add(sandbox);
            // Walks upward one parent at a time until GetDirectoryName returns null, and skips any
            // path already listed.
            while ((sandbox = ResilientPath.GetDirectoryName(sandbox)) != null)
            {
                if (!ResilientPath.Contains(AncestorComboBox.Items, sandbox))
                {
                    AncestorComboBox.Items.Add(sandbox);
                }
            }
        }

        public override void PerformAction()
        {
            // An item must be selected here, since SelectedItem is dereferenced.
            SelectedSandbox = AncestorComboBox.SelectedItem.ToString();
            base.PerformAction();
        }
    }
}
