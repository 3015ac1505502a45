using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Interaction logic for EditorStaticTextWidget.xaml
    /// </summary>
    public partial class EditorStaticTextWidget : UserControl, IWorkItemEditorWidget
    {
        public EditorStaticTextWidget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static text reacts to no editor events, so there is nothing to subscribe or unsubscribe.
        /// </summary>
        public void SubscribeToEvents()
        {
        }

        public void UnSubscribeToEvents()
        {
        }


        #region Property Accessors

        /// <summary>
        /// Gets or sets the editor tab that this widget resides in
        /// </summary>
        public tabcontrols.IWorkItemEditorTab EditorTab { get; set; }

        /// <summary>
        /// Represents the logical identifier of the attribute that this widget displays
        /// This is set by the LightweightDetailsAttributeGroup when it creates this widgets
        /// </summary>
        public string AttributeIdentifier { get; set; }

        /// <summary>
        /// This represents the Uniqueidentifier of the widget for the given editortab
        /// This is set by the LightweightDetailsAttributeGroup when it creates this widgets
        /// </summary>
        public string WidgetIdentifier { get; set; }

        /// <summary>
        /// Returns if this widget has had a modified value set in the workitem editor.
        /// This means that it has undergone local changes, but not been applied to the server or persisted locally
        /// </summary>
        public bool IsModified { get; set; }

        /// <summary>
        /// Sometimes widgets cannot be set if there is no data present, or initialization for this widget has been postponed
        /// until SetDataContext has been called. Whenever the data is set or has been initializated this will be true
        /// </summary>
        public bool IsValueSet { get; set; }

        /// <summary>
        /// The label for this widget
        /// </summary>
        public TextBlock LabelContainer { get; set; }

        /// <summary>
        /// Holds the static text shown by this widget; it is read each time the current value is
        /// set.
        /// </summary>
        public presentation.DetailsAttribute ControlAttribute { get; set; }

        #endregion

        #region IWorkItemEditorWidget methods

        /// <summary>
        /// Returns if this widget has a label that is horizontal(along the side) or not
        /// </summary>
        public bool IsLabelOrientationHorizontal()
        {
            // Returns false, so the label is not placed along the side of this widget.
            return false;
        }

        /// <summary>
        /// Returns if this widget has the ability to have a left icon displayed
        /// </summary>
        public bool HasIconDisplay()
        {
            // No left icon is shown for static text.
            return false;
        }

        /// <summary>
        /// Called when the editor wants to pass around the context to the widget
        /// </summary>
        public virtual void SetWidgetDataContext(object context)
        {
            // The value counts as set as soon as a context arrives, since the text does not depend
            // on the context.
            IsValueSet = true;
        }

        /// <summary>
        /// Called when the editor wants to pass around the current value of the widget
        /// </summary>
        public virtual void SetWidgetCurrentValue(object value)
        {
            // The shown text comes from the attribute definition, not from the value argument,
            // which is ignored; ControlAttribute must be set before this call or it throws.
            WidgetTextBlock.Text = ControlAttribute.StaticTextProperty;
            WidgetTextBlock.TextWrapping = TextWrapping.Wrap;
            // An empty static text marks the widget as having no value, undoing the flag set in
            // SetWidgetDataContext, so the text must be assigned before this check and the flag
            // cleared after it.
            if (string.IsNullOrEmpty(ControlAttribute.StaticTextProperty))
            {
                IsValueSet = false;
            }
        }

        /// <summary>
        /// Called when the editor wants to pass around the current modified value of the widget
        /// </summary>
        public void SetWidgetModifiedValue(object context)
        {
        }

        /// <summary>
        /// Called when the editor wants to notify the editor tab that the widget has changed its stored values
        /// eg: when you update the 'current value' of a widget and the current attribute value for the widget should update
        /// </summary>
        public virtual void UpdateSaveDataInEditorTab()
        {
        }

        #endregion

    }
}
