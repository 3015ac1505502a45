using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.workitemhistory.events;

namespace com.ibm.team.workitem.ui.editors.tabcontrols
{
    /// <summary>
    /// A tab of the work item editor: it lays out the widgets of its presentation, shows the
    /// values of the editor data, and collects the changed values, links and approvals to save.
    /// </summary>
    public interface IWorkItemEditorTab
    {
        void InitializeTab(OpenWorkItemEditorData data);
        void UpdateTabContents(OpenWorkItemEditorData data);
        void UpdatePresentationContents(EditorTabPresentationAttribute tabPresentationAttribute);
        void FetchSaveDataFromWidgets();
        bool GetSaveAttributeData(out Dictionary<string, string> returnData);
        bool GetSaveLinkData(out string[] returnData);
        bool GetSaveApprovalData(out string[] returnData);
        void SetPageDirty(EventArgs e);
        void UpdateSaveAttributeData(string key, string value);
        void UpdateSaveLinksData(string saveData);
        void UpdateSaveApprovalData(string saveData);
        OpenWorkItemEditorData GetEditorData();
        bool IsHideTabTrue();
        void CleanUp();
        void ExecuteEvent(string sourceId, string targetId, string newValue, int index);
        bool HasUnsupportedControls { get; }
        WorkItemAttributePropertyChangedEventMediator PropertyValueChangedEventMediator { get; }
        void DisableEditorTab();
        void EnableEditorTab();
        void Focustab();
        bool IsHostingPresentation(string presentationId);
        void FocusOnTabWithPresentation(string presentationId);
        string GetTabLabel();
        void ModifyAttributeValuesInTab(Dictionary<string, object> attributeMap);
        void UpdateMandatoryFieldIndicator(string[] attributeIdentifiers);
    }

    /// <summary>The overview tab: the built-in overview layout of sections left and right.</summary>
    public class OverViewTab : CustomTab
    {
        public OverViewTab(OpenWorkItemEditViewController controller, string tabLabel) : base(controller, tabLabel)
        {
        }
    }

    /// <summary>The links tab: the built-in links layout.</summary>
    public class LinksTab : CustomTab
    {
        public LinksTab(OpenWorkItemEditViewController controller, string tabLabel) : base(controller, tabLabel)
        {
        }
    }

    /// <summary>The approvals tab: the built-in approvals layout.</summary>
    public class ApprovalsTab : CustomTab
    {
        public ApprovalsTab(OpenWorkItemEditViewController controller, string tabLabel) : base(controller, tabLabel)
        {
        }
    }

    /// <summary>A custom tab of the horizontal layout.</summary>
    public class CustomHTab : CustomTab
    {
        public CustomHTab(OpenWorkItemEditViewController controller, string tabLabel) : base(controller, tabLabel)
        {
        }
    }
}

namespace com.ibm.team.workitem.ui.editors.widgets
{
    using com.ibm.team.workitem.ui.editors.tabcontrols;

    /// <summary>
    /// A widget of the work item editor that shows and edits one attribute: it gets the values
    /// the attribute may take, the current value and a modified value, and hands its changed
    /// value to its tab for saving.
    /// </summary>
    public interface IWorkItemEditorWidget
    {
        IWorkItemEditorTab EditorTab { get; set; }
        string AttributeIdentifier { get; set; }
        string WidgetIdentifier { get; set; }
        bool IsModified { get; set; }
        bool IsValueSet { get; set; }
        TextBlock LabelContainer { get; set; }
        DetailsAttribute ControlAttribute { get; set; }
        bool IsLabelOrientationHorizontal();
        bool HasIconDisplay();
        void SetWidgetDataContext(object context);
        void SetWidgetCurrentValue(object context);
        void SetWidgetModifiedValue(object context);
        void UpdateSaveDataInEditorTab();
    }

    public static class WorkItemEditorWidgetExtensions
    {
        /// <summary>
        /// Detaches a widget whose tab closes: it lets go of its tab and of the values it shows.
        /// </summary>
        public static void CleanUp(this IWorkItemEditorWidget widget)
        {
            widget.EditorTab = null;
            FrameworkElement element = widget as FrameworkElement;
            if (element != null)
            {
                element.DataContext = null;
            }
        }
    }
}
