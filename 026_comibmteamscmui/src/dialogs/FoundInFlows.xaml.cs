/*
 * Lists flow targets and reports the user's choice through two properties. Result holds the item
 * id of the flow selected when History is pressed, and closeDialog is false only after Search
 * Again and true for every other way out.
 */
using System.Windows;
using System.Windows.Controls;

using System;
using System.Windows.Media.Animation;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.ui.wpf;


namespace com.ibm.team.scm.ui.dialogs
{
    public partial class FoundInFlows
    {

        FlowTargetWorkingCopy[] flowTargetWorkingcopies;

        public String Result { get; private set; }

        public bool? closeDialog { get; private set; }

        public FoundInFlows(FlowTargetWorkingCopy[] flowTargets)
        {
            InitializeComponent();
            _List.IsSynchronizedWithCurrentItem = true;
            // Stays true unless SearchAgain_Click runs, so closing by Ok, by History or from the
            // window frame all read as true.
            closeDialog = true;
            foreach (FlowTargetWorkingCopy item in flowTargets)
            {
                ListBox_FlowTargetDetailItem temp = new ListBox_FlowTargetDetailItem(item);
                _List.Items.Add(item);
            }

            _List.SelectionChanged += new SelectionChangedEventHandler(_List_SelectionChanged);
            // History starts disabled, and the selection handler enables it only while exactly one
            // item is selected.
            History.IsEnabled = false;
            flowTargetWorkingcopies = flowTargets;
        }

        void _List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            History.IsEnabled = (listBox.SelectedItems != null && listBox.SelectedItems.Count == 1 ? true : false);
        }

        private void History_Click(object sender, RoutedEventArgs e)
        {
            if (_List.SelectedItem != null)
            {
                // The list holds the FlowTargetWorkingCopy objects themselves, so the cast yields
                // the selected target; with no selection Result stays null.
                Result = ((_List.SelectedItem as FlowTargetWorkingCopy).ItemId);
            }
            this.Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SearchAgain_Click(object sender, RoutedEventArgs e)
        {
            closeDialog = false;
            this.Close();
        }
    }
}
