/*
 * One row in the copy wizard's attribute list: a label, an attribute id, and whether it starts
 * selected.
 */
using com.ibm.team.RTC.NET.diagnostic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.workitem.ui.wizards.createworkitemcopy
{
    class AttributeListItem
    {
        public bool IsChecked { get; set; }
        public string DisplayLabel { get; set; }
        public string AttributeId { get; set; }
    }
}
