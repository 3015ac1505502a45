/*
 * Shows one wizard page for the attribute presentation at pageIndex. It builds that presentation's
 * editor widget and sets the navigation buttons by the page's position. When saving, it turns each
 * widget's selected values and variables into an AttributeExpression stored in the shared
 * QueryParameterWizardData. The controller triggers that save before moving forward; Finish
 * triggers it itself, marks the data finished and hands it back to the controller.
 */
using System;
using System.Collections.Generic;

using com.ibm.team.workitem.client.util;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wizards.queryparameter.widgets;

using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wizards;

using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.wizards.queryparameter
{
    /// <summary>
    /// Interaction logic for QueryParameterWizard_Page.xaml
    /// </summary>
    public partial class QueryParameterWizard_Page {
        private readonly DependencyObject parentControl;
        /// <summary>
        /// Read from the controller's WizardData, which must already be a QueryParameterWizardData.
        /// Otherwise this is null and every later lookup fails.
        /// </summary>
        private QueryParameterWizardData data;

        /// <summary>
        /// Set by the controller when it builds the following page, and reused when the user moves
        /// forward again.
        /// </summary>
        public QueryParameterWizard_Page NextPage { get; set; }

        public int pageIndex { get; private set; }


        /// <summary>
        /// InitializeComponent must come first because the later steps use the named panels and
        /// grid. Data must be read before SetResourceStrings, which reads labels from it.
        /// </summary>
        public QueryParameterWizard_Page(DependencyObject parent, int index, String title, WizardController wizardController) : base(title, wizardController) {
            this.InitializeComponent();
            this.parentControl = parent;
            this.data = base.Controller.WizardData as QueryParameterWizardData;
            this.pageIndex = index;
            this.SetResourceStrings(title);
            this.ButtonPanel.SetNavigationHandler(this);

            this.InitializeWidget();
        }

        private void SetResourceStrings(String title) {
            this.TopHeadingPanel.PanelName = WorkItemUIResources.Query_Parameter_Panel_Title;
            // The summary always shows the label of the first presentation, whatever pageIndex is,
            // so the list must not be empty.
            this.TopHeadingPanel.PanelSummary = string.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT , WorkItemUIResources.Query_Parameter_Panel_Message, data.AttributePresentations[0].Label);
        }

        private void InitializeWidget() {
            QueryAttributePresentation presentation = data.AttributePresentations[this.pageIndex];
            UIElement presentationControl = EditorWidgetUIControlsHelper.CreatePresentationControlsForQueryParameter(this.data,
                presentation);

            Grid.SetRow(presentationControl, 0);
            this.WidgetCenterGrid.Children.Add(presentationControl);

            // With a single presentation only Finish is offered.
            if (this.data.AttributePresentations.Count == 1) {               
                this.ButtonPanel.EnableNextButton = false;
                this.ButtonPanel.EnableBackButton = false;
                this.ButtonPanel.EnableFinishButton = true;
                return;
            }

            // Example: with 3 presentations, page 0 enables Next, page 1 enables Next and Back,
            // and page 2 enables Back and Finish.
            if (pageIndex < this.data.AttributePresentations.Count - 1) {
                this.ButtonPanel.EnableNextButton = true;
                if (pageIndex > 0) {
                    this.ButtonPanel.EnableBackButton = true;
                }
            } else {
                this.ButtonPanel.EnableBackButton = true;
                this.ButtonPanel.EnableNextButton = false;
                this.ButtonPanel.EnableFinishButton = true;
            }
        }

        public void UpdateSelectData() {
            QueryAttributePresentation presentation = data.AttributePresentations[this.pageIndex];

            // Expects the grid's first child to be a Grid holding the widgets. Anything else means
            // nothing is saved.
            if (this.WidgetCenterGrid.Children.Count > 0) {
                Grid presentationControl = this.WidgetCenterGrid.Children[0] as Grid;
                if (presentationControl != null && presentationControl.Children.Count > 0) {
                    foreach (Object w in presentationControl.Children) {
                        IQueryAttributeWidget widget = w as IQueryAttributeWidget;
                        if (widget != null) {
                            List<VariableDTO> selectedVariables = widget.UpdateSelectedVariables();
                            List<String> selectedValues = widget.UpdateSelectedValues();
                            // Every widget on the page uses the same attribute id and operator
                            // from the presentation; only the parameter name differs per widget.
                            String attributeId = presentation.AttributeExpressionDTO.Attribute.Id;
                            //In multipath queries the id must be preceeded by the parent's id
                            if (presentation.AttributeExpressionDTO.Values != null && presentation.AttributeExpressionDTO.Values.Length > 0) {
                                // Example: a first value named "a/b/c" with attribute id "owner"
                                // gives "a/b/owner". An id that already contains '/' is left
                                // unchanged.
                                UIItemDTO uIItemDTO = presentation.AttributeExpressionDTO.Values[0];
                                if (!String.IsNullOrEmpty(uIItemDTO.Name) && uIItemDTO.Name.Contains("/") && !attributeId.Contains("/")) {
                                    String parentId = uIItemDTO.Name.Substring(0, uIItemDTO.Name.LastIndexOf('/'));
                                    attributeId = parentId + '/' + attributeId;
                                }
                            }
	
                            // The expression is built for every widget, even one without a
                            // parameter name.
                            AttributeExpression expression= QueryUtils.CreateAttributeExpressionForParameters(attributeId, presentation.AttributeExpressionDTO.Operator.Id, selectedValues, selectedVariables);

                            // Only named parameters are stored, under the widget's name rather
                            // than the attribute id.
                            if (!String.IsNullOrEmpty(widget.ParameterName)) {
                                data.AddToSelectedValues(widget.ParameterName, expression);
                            }        
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves this page's selections here, because the controller saves only in CreateNextPage
        /// when moving forward.
        /// </summary>
        public override void Finish() {
            this.UpdateSelectData();
            data.IsFinished = true;
            // The shared data, now marked finished, goes back as the FINISH result.
            base.Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.FINISH, data));
        }
    }
}
