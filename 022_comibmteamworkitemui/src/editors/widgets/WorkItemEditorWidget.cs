/*
 * An abstract base control for work item editor widgets. Subclasses supply how data is bound, how
 * the current value is shown and how changes are pushed back to the owning tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.editors.tabcontrols;
using com.ibm.team.workitem.ui.editors.presentation;


namespace com.ibm.team.workitem.ui.editors.widgets
{
    public abstract class WorkItemEditorWidget : UserControl
    {        

        public IWorkItemEditorTab EditorTab { get; set; }        
        public abstract void SetWidgetDataContext(Object context);
        public abstract void SetWidgetCurrentValue(Object context);
        public abstract void UpdateSaveDataInEditorTab();
        public string AttributeIdentifier { get; set; }        
        public string WidgetIdentifier { get; set; }
        public bool IsModified { get; set; }
        public bool IsValueSet { get; set; }
        public TextBlock LabelContainer { get; set; }

        /// <summary>
        /// Labels default to a horizontal layout, and subclasses override this to change it.
        /// </summary>
        public virtual bool IsLabelOrientationHorizontal()
        {
            return true;
        }

        /// <summary>
        /// No icon is shown by default.
        /// </summary>
        public virtual bool HasIconDisplay()
        {
            return false;
        }

        public DetailsAttribute ControlAttribute { get; set; }

        /// <summary>
        /// Empty default, so widgets that ignore script validation need not override it.
        /// </summary>
        public virtual void ExecuteOnScriptValidationResult(Boolean result)
        {
        }
    }
}
