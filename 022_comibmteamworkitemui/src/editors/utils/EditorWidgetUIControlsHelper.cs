/*
 * Builds WPF grids that lay out editor widgets for work item attributes, and separately builds the
 * single-widget grids used for query parameters. Each layout method walks a sequence of
 * DetailsAttribute items and asks GetControlForAttribute for a widget chosen by presentation id.
 * It places each UserControl widget in rows or columns, optionally beside or above a TextBlock
 * label, and stores the attribute, its id, its type and that label on the widget. Attributes with
 * no widget are traced, and those not marked ignorable set hasUnsupportedControls.
 * UpdateVisibility depends on the LabelContainer and ControlAttribute stored during layout, so it
 * must run after a widget has been placed. All members are static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using com.ibm.team.process.client;
using com.ibm.team.repository.client;
using com.ibm.team.workitem.ui.commands;
using Grid = System.Windows.Controls.Grid;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.common.workflow;
using com.ibm.team.workitem.ui.editors.widgets;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.common.util;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.wizards.queryparameter;
using com.ibm.team.workitem.ui.wizards.queryparameter.widgets;
using com.ibm.team.workitem.query.rest.dto;
using Color=System.Windows.Media.Color;
using TextBox=System.Windows.Controls.TextBox;
using UserControl=System.Windows.Controls.UserControl;

namespace com.ibm.team.workitem.ui.editors.utils
{
    /// <summary>
    /// Sets up UI controls, used by Editor widget.
    /// </summary>
    public class EditorWidgetUIControlsHelper
    {
        /// <summary>
        /// Creates the section controls.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="itemControlItems">The item control items.</param>
        /// <param name="count">The count.</param>
        /// <param name="hasUnsupportedControls">if set to <c>true</c> [has unsupported controls].</param>
        /// <returns></returns>
        public static Grid CreateSectionControls(String label, System.Collections.IEnumerable itemControlItems, System.Int32 count, ref System.Boolean hasUnsupportedControls)
        {
            // The standard background may be null, so it is applied to the outer grid only when
            // one is returned.
            GradientBrush standardBackground = WorkItemWidgetsWpfHelper.GetStandardBackground();
            // Reset on entry, so the flag reports only the attributes passed to this call,
            // whatever value the caller passed in.
            hasUnsupportedControls = false;
            Grid sectionGrid = new Grid() { Name = "SectionGrid", Margin = new Thickness(1), VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
            // Row 0 is sized to the bold section header and row 1 (star) gives the item container
            // all remaining height.
            sectionGrid.RowDefinitions.Insert(0, new RowDefinition() { Height = GridLength.Auto });
            sectionGrid.RowDefinitions.Insert(1, new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            if (standardBackground != null)
            {
                sectionGrid.SetValue(Control.BackgroundProperty, standardBackground);
            }
            
            Label sectionLabel = new Label() { Content = label, Margin = new Thickness(1), FontWeight = FontWeights.Bold, FontSize = 12, Foreground = Brushes.SteelBlue, BorderBrush = Brushes.SteelBlue, Background = WorkItemWidgetsWpfHelper.GetSectionlabelBackground() };
            // This SetValue on BackgroundProperty replaces the brush given in the initializer, so
            // the header ends up with the standard background, which may be null.
            sectionLabel.SetValue(Control.BackgroundProperty, standardBackground);
            Grid.SetRow(sectionLabel, 0);
            sectionGrid.Children.Add(sectionLabel);

            Grid sectionGridItemContainer = new Grid() { Margin = new Thickness(1), Name = "sectionItemsControl", VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
            // Two columns exist only when more than one item is expected: an Auto column for
            // labels and a star column for widgets. With a count of 1 or less the container keeps
            // its single implicit column, and no labels are created, because label creation also
            // requires count > 1.
            if (count > 1)
            {
                sectionGridItemContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                sectionGridItemContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
            }
            // Items that are not DetailsAttribute are skipped without any trace and do not affect
            // hasUnsupportedControls.
            foreach (Object o in itemControlItems)
            {
                DetailsAttribute attribute = o as DetailsAttribute;
                if (attribute != null)
                {
                    // A null widget means the presentation id has no mapping; that case is traced
                    // in the else branch below.
                    IWorkItemEditorWidget control = GetControlForAttribute(attribute);
                    if (control != null)
                    {
                        UserControl uiControl = null;
                        // A widget that is not a UserControl gets no layout and is dropped without
                        // a trace and without setting hasUnsupportedControls.
                        if (control is System.Windows.Controls.UserControl)
                        {
                            uiControl = control as System.Windows.Controls.UserControl;
                        }
                        if (uiControl != null)
                        {
                            // Each placed widget begins a new row, so its index is
                            // RowDefinitions.Count - 1 at the moment it is placed. This keeps rows
                            // and children in step, provided each row is added before the index is
                            // read.
                            sectionGridItemContainer.RowDefinitions.Add(new RowDefinition());
                            // A label is created only when several items share the grid, the label
                            // text is non-empty and the attribute asks for a label.
                            if (count > 1 && !string.IsNullOrEmpty(attribute.Label) && attribute.IsLabelNeeded)
                            {
                                TextBlock descLabel = new TextBlock()
                                                           {
                                                               Text = attribute.Label,
                                                               HorizontalAlignment = HorizontalAlignment.Stretch,
                                                               VerticalAlignment = VerticalAlignment.Center,
                                                               TextWrapping = TextWrapping.Wrap,
                                                               Focusable = false,
                                                               Margin = new Thickness(1),
                                                               Tag = attribute.Id,
                                                               Foreground = Brushes.SteelBlue
                                                           };
                                // The label takes the row just added for this widget. For a
                                // horizontal label the widget shares that row; for a vertical
                                // label the widget moves to a second row added below.
                                Grid.SetRow(descLabel, sectionGridItemContainer.RowDefinitions.Count - 1);
                                // For a horizontal label the label sits in the Auto column to the
                                // left of the widget. For a vertical label no column is set, so
                                // the label stays in column 0 without a span.
                                if (control.IsLabelOrientationHorizontal())
                                {
                                    Grid.SetColumn(descLabel, 0);
                                }
                                else
                                {
                                    // This extra row is what puts a vertically oriented widget
                                    // under its label: the row index read at 123 then points here
                                    // rather than at the label's row.
                                    sectionGridItemContainer.RowDefinitions.Add(new RowDefinition());
                                }
                                sectionGridItemContainer.Children.Add(descLabel);
                                // Stored so UpdateVisibility can collapse the label together with
                                // the widget.
                                control.LabelContainer = descLabel;
                            }
                            // Identity and attribute are assigned on every placed widget, whether
                            // or not it received a label; UpdateVisibility reads ControlAttribute
                            // later.
                            control.AttributeIdentifier = attribute.Id;
                            control.WidgetIdentifier = attribute.Type;
                            control.ControlAttribute = attribute;
                            if (count > 1)
                            {
                                // A horizontal widget whose attribute needs a label goes to column
                                // 1 even when the label text was empty and no TextBlock was made,
                                // which leaves column 0 of that row blank. Any other widget spans
                                // both columns.
                                if (control.IsLabelOrientationHorizontal() && attribute.IsLabelNeeded)
                                {
                                    Grid.SetColumn(uiControl, 1);
                                }
                                else
                                {
                                    Grid.SetColumn(uiControl, 0);
                                    Grid.SetColumnSpan(uiControl, 2);
                                }
                            }
                            // Overrides the 1-unit margin set by GetControlForAttribute. The left
                            // margin is 2 for widgets that report an icon and 19 for those that do
                            // not, so icon-less widgets start 17 units further right.
                            uiControl.Margin = control.HasIconDisplay() ? new Thickness(2, 1, 1, 1) : new Thickness(19, 1, 1, 1);

                            // Count - 1 is the row added at 101 when a vertical label was placed;
                            // otherwise it is the row added at 80.
                            Grid.SetRow(uiControl, sectionGridItemContainer.RowDefinitions.Count - 1);
                            sectionGridItemContainer.Children.Add(uiControl);
                        }
                    }
                    else
                    {
                        // An attribute with no widget is either an ignorable presentation (warning
                        // only) or an unsupported one (error trace and the caller is told through
                        // hasUnsupportedControls).
                        if (AttributePresentationId.ShouldIgnorePresentation(attribute.PresentationId))
                        {
                            RTCTrace.Msg(TraceLevel.Warning, "EditorWidgetDictionaryUtil :CreateSectionControls : No presentation is provided for " + attribute.Id + "with presentation id " + attribute.PresentationId);
                        }
                        else
                        {
                            hasUnsupportedControls = true;
                            RTCTrace.Msg(TraceLevel.Error, "EditorWidgetDictionaryUtil :CreateSectionControls : Unable to add presentation for " + attribute.Id + "with presentation id " + attribute.PresentationId);
                        }
                    }
                }
            }
            // The item container always fills the star row 1 below the header, even when no widget
            // was placed.
            Grid.SetRow(sectionGridItemContainer, 1);
            sectionGrid.Children.Add(sectionGridItemContainer);
            return sectionGrid;
        }

        /// <summary>
        /// Section layout with an optional header, optional width caps, and an out flag telling
        /// whether any item needs to grow vertically. Because the header row exists only when
        /// showLabel is true, the container's row is added last and its index is taken from
        /// RowDefinitions.Count. Example with count 2, setMaxWidth false: a horizontal "Owner"
        /// widget and a vertical "Description" widget, both needing labels. This gives row 0 (Auto)
        /// holding the Owner label in column 0 and its widget in column 1. Row 1 (Auto) holds the
        /// Description label across both columns, and row 2 (star) holds its widget, so
        /// gridLengthStar becomes true.
        /// </summary>
        public static Grid CreateSectionControls(String label, Boolean showLabel, System.Collections.IEnumerable itemControlItems, System.Int32 count,bool setMaxWidth,
            ref System.Boolean hasUnsupportedControls, out bool gridLengthStar)
        {
            GradientBrush standardBackground = WorkItemWidgetsWpfHelper.GetStandardBackground();
            hasUnsupportedControls = false;
            // Starts false and is set to true by any vertically oriented widget, so the caller can
            // size this section's own row as star or Auto.
            gridLengthStar = false;
            Grid sectionGrid = new Grid() { Name = "SectionGrid", Margin = new Thickness(1), VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
            if (standardBackground != null)
            {
                sectionGrid.SetValue(Control.BackgroundProperty, standardBackground);
            }
            if (showLabel)
            {
                // The header row is sized to its content and is always row 0 when present.
                sectionGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                var sectionLabel = new Label()
                {
                    Content = label,
                    Margin = new Thickness(1),
                    FontWeight = FontWeights.Bold,
                    FontSize = 12,
                    Foreground = Brushes.SteelBlue,
                    BorderBrush = Brushes.SteelBlue,
                    Background = WorkItemWidgetsWpfHelper.GetSectionlabelBackground()
                };
                // Unlike the first overload, both the initializer and this SetValue use the
                // section label background.
                sectionLabel.SetValue(Control.BackgroundProperty, WorkItemWidgetsWpfHelper.GetSectionlabelBackground());
                // RowDefinitions.Count - 1 is 0 here, because the header row is the first row of
                // the outer grid.
                Grid.SetRow(sectionLabel, sectionGrid.RowDefinitions.Count - 1);
                sectionGrid.Children.Add(sectionLabel);
            }
            Grid sectionGridItemContainer = new Grid() { Margin = new Thickness(1), Name = "sectionItemsControl", VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
            // A 1* width here behaves the same as the 100* in the first overload, since the star
            // column is the only one and takes all width the Auto label column leaves.
            if (count > 1)
            {
                sectionGridItemContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                sectionGridItemContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }
            foreach (Object o in itemControlItems)
            {
                DetailsAttribute attribute = o as DetailsAttribute;
                if (attribute != null)
                {
                    IWorkItemEditorWidget control = GetControlForAttribute(attribute);
                    if (control != null)
                    {
                        UserControl uiControl = null;
                        if (control is UserControl)
                        {
                            uiControl = control as UserControl;
                        }
                        if (uiControl != null)
                        {

                            // Every branch below adds at least one row before the widget is
                            // placed, so the RowDefinitions.Count - 1 index at 281 always names a
                            // row created for this widget.
                            if (count > 1 && !string.IsNullOrEmpty(attribute.Label))
                            {
                                if (attribute.IsLabelNeeded)
                                {

                                    TextBlock descLabel = new TextBlock()
                                                              {
                                                                  Text = attribute.Label,
                                                                  HorizontalAlignment = HorizontalAlignment.Stretch,
                                                                  VerticalAlignment = VerticalAlignment.Center,
                                                                  TextWrapping = TextWrapping.Wrap,
                                                                  Focusable = false,
                                                                  Margin = new Thickness(5),
                                                                  Tag = attribute.Id,
                                                                  Foreground = Brushes.SteelBlue
                                                              };


                                    // Horizontal label: it goes in column 0 of a new Auto row,
                                    // capped at 100 units wide when setMaxWidth is true, and the
                                    // widget later shares that same Auto row.
                                    if (control.IsLabelOrientationHorizontal())
                                    {

                                        Grid.SetColumn(descLabel, 0);
                                        if (setMaxWidth)
                                        {
                                            descLabel.MaxWidth = 100;
                                        }
                                        // The row is Auto rather than star, so a horizontal label
                                        // and widget pair takes only the height its content needs.
                                        sectionGridItemContainer.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                                        Grid.SetRow(descLabel, sectionGridItemContainer.RowDefinitions.Count - 1);

                                    }
                                    else
                                    {
                                        // Vertical label: it spans both columns in an Auto row,
                                        // and a second row with the default star height is added
                                        // for the widget beneath it.
                                        Grid.SetColumn(descLabel, 0);
                                        Grid.SetColumnSpan(descLabel, 2);
                                        sectionGridItemContainer.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                                        Grid.SetRow(descLabel, sectionGridItemContainer.RowDefinitions.Count - 1);
                                        sectionGridItemContainer.RowDefinitions.Add(new RowDefinition());
                                        // A vertical widget is what makes the whole section need
                                        // star height; see also 272.
                                        gridLengthStar = true;

                                    }
                                    sectionGridItemContainer.Children.Add(descLabel);
                                    control.LabelContainer = descLabel;
                                }
                                else
                                {
                                    // A label text exists but the attribute needs no label: one
                                    // star row is added and the widget keeps no LabelContainer.
                                    sectionGridItemContainer.RowDefinitions.Add(new RowDefinition());
                                }

                            }
                            else
                            {
                                // With count 1 or less, or an empty label, the widget gets a
                                // single star row and no label.
                                sectionGridItemContainer.RowDefinitions.Add(new RowDefinition());
                            }
                            control.AttributeIdentifier = attribute.Id;
                            control.WidgetIdentifier = attribute.Type;
                            control.ControlAttribute = attribute;
                            if (count > 1)
                            {
                                // The placement test matches the one used for labels, so a widget
                                // sits in column 1 exactly when a label could have been placed in
                                // column 0 of its row.
                                if (control.IsLabelOrientationHorizontal() && attribute.IsLabelNeeded)
                                {
                                    if (setMaxWidth)
                                    {
                                        // Paired with the 100-unit label cap, so with setMaxWidth
                                        // a labelled row is at most about 400 units wide plus
                                        // margins.
                                        uiControl.MaxWidth = 300;
                                    }
                                   
                                    Grid.SetColumn(uiControl, 1);
                                }
                                else
                                {
                                    
                                    Grid.SetColumn(uiControl, 0);
                                    Grid.SetColumnSpan(uiControl, 2);
                                }
                            }
                            // Orientation is checked again, apart from count and labels, so a
                            // vertical widget sets gridLengthStar even when it got no label or the
                            // grid has one column.
                            if (!control.IsLabelOrientationHorizontal())
                            {
                                gridLengthStar = true;
                            }
                            else
                            {
                                if(setMaxWidth)
                                {
                                // The margin is adjusted only for horizontal widgets with
                                // setMaxWidth true; otherwise the 1-unit margin from
                                // GetControlForAttribute stays.
                                uiControl.Margin = control.HasIconDisplay() ? new Thickness(2, 1, 1, 1) : new Thickness(19, 1, 1, 1);
                                }
                            }
                            Grid.SetRow(uiControl, sectionGridItemContainer.RowDefinitions.Count - 1);
                            sectionGridItemContainer.Children.Add(uiControl);
                        }
                    }
                    else
                    {
                        if (AttributePresentationId.ShouldIgnorePresentation(attribute.PresentationId))
                        {
                            RTCTrace.Msg(TraceLevel.Warning, "EditorWidgetDictionaryUtil :CreateSectionControls : No presentation is provided for " + attribute.Id + "with presentation id " + attribute.PresentationId);
                        }
                        else
                        {
                            hasUnsupportedControls = true;
                            RTCTrace.Msg(TraceLevel.Error, "EditorWidgetDictionaryUtil :CreateSectionControls : Unable to add presentation for " + attribute.Id + "with presentation id " + attribute.PresentationId);
                        }
                    }
                }
            }
            // The container's row is star when any vertical widget was placed, and Auto otherwise.
            // Without a header it becomes row 0, with one it becomes row 1.
            sectionGrid.RowDefinitions.Add(gridLengthStar ? new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) } 
                : new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(sectionGridItemContainer, sectionGrid.RowDefinitions.Count-1);
            sectionGrid.Children.Add(sectionGridItemContainer);
            return sectionGrid;
        }

        /// <summary>
        /// Builds only the item container, with no header, for a list of attributes. Unlike the
        /// section builders it never resets hasUnsupportedControls, so the flag can only turn true
        /// here and a caller can accumulate it across several calls.
        /// </summary>
        public static Grid CreatePresentationControls(System.Collections.IEnumerable itemControlItems, Int32 count, ref Boolean hasUnsupportedControls, bool setMaxWidth)
        {
            // Same two-column scheme as the section builders, used only when more than one item is
            // expected.
            Grid sectionGridItemContainer = new Grid() { Margin = new Thickness(1), Name = "sectionItemsControl", VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
            if (count > 1)
            {
                sectionGridItemContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                sectionGridItemContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
            }
            foreach (Object o in itemControlItems)
            {
                DetailsAttribute attribute = o as DetailsAttribute;
                if (attribute != null)
                {
                    IWorkItemEditorWidget control = GetControlForAttribute(attribute);
                    if (control != null)
                    {
                        UserControl uiControl = null;
                        if (control is UserControl)
                        {
                            uiControl = control as UserControl;
                        }
                        if (uiControl != null)
                        {
                            // Each widget's row is star, so all rows divide the grid's available
                            // height evenly; with three widgets and a finite height, each row gets
                            // a third.
                            sectionGridItemContainer.RowDefinitions.Add(new RowDefinition() {Height = new GridLength(1, GridUnitType.Star)});
                            if (count > 1 && !string.IsNullOrEmpty(attribute.Label) && attribute.IsLabelNeeded)
                            {
                                TextBlock descLabel = new TextBlock()
                                                          {
                                                              Text = attribute.Label,
                                                              HorizontalAlignment = HorizontalAlignment.Stretch,
                                                              VerticalAlignment = VerticalAlignment.Center,
                                                              TextWrapping = TextWrapping.Wrap,
                                                              Focusable = false,
                                                              Margin = new Thickness(1,5,1,5),
                                                              Tag = attribute.Id,
                                                              Foreground = Brushes.SteelBlue
                                                          };
                                // The label is put in the star row just added; a horizontal widget
                                // then shares it, and a vertical one moves to the row added at
                                // 356.
                                Grid.SetRow(descLabel, sectionGridItemContainer.RowDefinitions.Count - 1);
                                if (control.IsLabelOrientationHorizontal())
                                {
                                    Grid.SetColumn(descLabel, 0);
                                    // The label width cap applies only to horizontal labels, which
                                    // share a row with a widget in column 1.
                                    if (setMaxWidth)
                                    {
                                        descLabel.MaxWidth = 100;
                                    }
                                }
                                else
                                {
                                    Grid.SetColumn(descLabel, 0);
                                    Grid.SetColumnSpan(descLabel, 2);
                                    // This extra row uses the default star height, so a vertically
                                    // labelled widget counts as one more equal share of the
                                    // height.
                                    sectionGridItemContainer.RowDefinitions.Add(new RowDefinition());
                                }
                                sectionGridItemContainer.Children.Add(descLabel);
                                control.LabelContainer = descLabel;
                            }
                            // A 1-unit baseline that is replaced at 390 when setMaxWidth is true.
                            uiControl.Margin = new Thickness(1);
                            control.AttributeIdentifier = attribute.Id;
                            control.WidgetIdentifier = attribute.Type;
                            control.ControlAttribute = attribute;
                            if (count > 1)
                            {

                                // With setMaxWidth, a widget beside a label is capped at 200
                                // units, and one spanning both columns at 400 units.
                                if (control.IsLabelOrientationHorizontal() && attribute.IsLabelNeeded)
                                {
                                    if (setMaxWidth)
                                    {
                                        uiControl.MaxWidth = 200;
                                    }
                                    Grid.SetColumn(uiControl, 1);
                                }
                                else
                                {
                                    
                                    if (setMaxWidth)
                                    {
                                        uiControl.MaxWidth = 400;
                                    }
                                    Grid.SetColumn(uiControl, 0);
                                    Grid.SetColumnSpan(uiControl, 2);
                                }
                            }
                            // Count - 1 is the second row for a vertically labelled widget and the
                            // widget's own row otherwise.
                            Grid.SetRow(uiControl, sectionGridItemContainer.RowDefinitions.Count - 1);
                            if (setMaxWidth)
                            {
                                // The same icon-based left margin as the section builders (2 with
                                // an icon, 19 without), applied only when widths are capped.
                                uiControl.Margin = control.HasIconDisplay() ? new Thickness(2, 1, 1, 1) : new Thickness(19, 1, 1, 1);
                            }
                            sectionGridItemContainer.Children.Add(uiControl);
                        }
                    }
                    else
                    {
                        if (AttributePresentationId.ShouldIgnorePresentation(attribute.PresentationId))
                        {
                            RTCTrace.Msg(TraceLevel.Warning, "EditorWidgetDictionaryUtil :CreateSectionControls : No presentation is provided for " + attribute.Id + "with presentation id " + attribute.PresentationId);
                        }
                        else
                        {
                            hasUnsupportedControls = true;
                            RTCTrace.Msg(TraceLevel.Error, "EditorWidgetDictionaryUtil :CreateSectionControls : Unable to add presentation for " + attribute.Id + "with presentation id " + attribute.PresentationId);
                        }
                    }
                }
            }
            // The container is returned as is and may hold no children when nothing could be
            // placed.
            return sectionGridItemContainer;
        }

        /// <summary>
        /// Controls the visibilty of desc control
        /// </summary>
        /// <param name="descControl">desc control</param>
        /// <param name="controller">edit view controller</param>
        /// <param name="editorData">editor data</param>
        /// <param name="flag">whether the work item is new</param>
        public static void UpdateVisibility(IWorkItemEditorWidget descControl, OpenWorkItemEditViewController controller, OpenWorkItemEditorData editorData, bool flag)
        {
            // The label may be null when the widget was laid out without one; every collapse step
            // below checks for that.
            TextBlock label = descControl.LabelContainer;
            // Widgets whose attribute is not shown are collapsed in the else branch. This method
            // only ever collapses and never sets Visible, so once it has hidden a widget nothing
            // here shows it again.
            if (descControl.ControlAttribute.DisplayVisibility)
            {
                // Hide-if-empty applies only when the widget reports no value set.
                if (descControl.ControlAttribute.HideIfEmpty && !descControl.IsValueSet)
                {
                    if (label != null)
                        label.Visibility = Visibility.Collapsed;
                    if(descControl is UserControl)
                        (descControl as UserControl).Visibility = Visibility.Collapsed;
                    }
                // Null means no state rule; a non-null string lists the states in which the widget
                // is hidden.
                string hideIfInState = descControl.ControlAttribute.HideIfInState;
                // The state check is skipped when the widget is already collapsed or is not a
                // UserControl.
                if (descControl is UserControl && (descControl as UserControl).Visibility != Visibility.Collapsed && hideIfInState != null)
                {
                    // The current state is read from the "internalState" attribute, through
                    // GetCurrentValue, so a new work item is tested against its default state; the
                    // result is used only when it is a UIItemDTO.
                    UIItemDTO data = GetCurrentValue("internalState", controller, editorData, flag) as UIItemDTO;
                    // hideIfInState is a string, so Contains is a substring test: the state is
                    // hidden whenever its Id appears anywhere inside that text.
                    if (data != null && hideIfInState.Contains(data.Id))
                    {
                        if (label != null)
                            label.Visibility = Visibility.Collapsed;
                        if (descControl is UserControl) 
                            (descControl as UserControl).Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // An attribute not marked for display hides both the label and the widget,
                // whatever its value or state.
                if (label != null)
                    label.Visibility = Visibility.Collapsed;
                if(descControl is UserControl)
                    (descControl as UserControl).Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the current value of attribute with the given identifier.
        /// </summary>
        /// <param name="identifier"> an identifier</param>
        /// <returns>value of attribute</returns>
        private static object GetCurrentValue(String identifier, OpenWorkItemEditViewController controller, OpenWorkItemEditorData editorData, bool newFlag)
        {
            // The new-item flag is honoured only when a controller is supplied; with a null
            // controller the attribute's stored value is read even for a new item.
            if (controller != null)
            {
                if (newFlag)
                {
                    // For a new work item the attribute's default value stands in for the current
                    // value.
                    return editorData.GetAtrributeDefaultValue(identifier);
                }
            }
            // editorData is used on both paths, so it must not be null.
            return editorData.GetworkItemAttributeValue(identifier);
        }

        /// <summary>
        /// Creates the section controls.
        /// </summary>
        /// <param name="itemControlItems">The item control items.</param>
        /// <param name="count">The count.</param>
        /// <param name="hasUnsupportedControls">if set to <c>true</c> [has unsupported controls].</param>
        /// <returns></returns>
        public static Grid CreatePresentationControlsForHeader(System.Collections.IEnumerable itemControlItems, Int32 count, ref Boolean hasUnsupportedControls, bool setMaxWidth)
        {
            // The header lays widgets out left to right in one row, so the container is centred
            // vertically rather than stretched.
            Grid sectionGridItemContainer = new Grid() { Margin = new Thickness(1), Name = "sectionItemsControl", VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch };
           
            foreach (Object o in itemControlItems)
            {
                DetailsAttribute attribute = o as DetailsAttribute;
                if (attribute != null)
                {
                    IWorkItemEditorWidget control = GetControlForAttribute(attribute);
                    if (control != null)
                    {
                        UserControl uiControl = null;
                        if (control is UserControl)
                        {
                            uiControl = control as UserControl;
                        }
                        if (uiControl != null)
                        {
                           
                            // Labels here do not depend on count; any attribute with label text
                            // that needs a label gets a bold TextBlock in its own column.
                            if (!string.IsNullOrEmpty(attribute.Label) && attribute.IsLabelNeeded)
                            {
                                TextBlock descLabel = new TextBlock()
                                                          {
                                                              Text = attribute.Label,
                                                              HorizontalAlignment = HorizontalAlignment.Stretch,
                                                              VerticalAlignment = VerticalAlignment.Center,
                                                              TextWrapping = TextWrapping.Wrap,
                                                              Focusable = false,
                                                              Margin = new Thickness(1),
                                                              Tag = attribute.Id,
                                                              Foreground = Brushes.SteelBlue,
                                                              FontWeight = FontWeights.Bold,
                                                             
                                                          };

                                // Columns are added as items arrive, so RowDefinitions plays no
                                // part and each child's column is ColumnDefinitions.Count - 1
                                // right after its column is added.
                                sectionGridItemContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                                Grid.SetColumn(descLabel, sectionGridItemContainer.ColumnDefinitions.Count-1);

                                sectionGridItemContainer.Children.Add(descLabel);
                                control.LabelContainer = descLabel;
                            }
                            // Header widgets keep a 1-unit margin; no icon-based indent is applied
                            // here.
                            uiControl.Margin = new Thickness(1);
                            control.AttributeIdentifier = attribute.Id;
                            control.WidgetIdentifier = attribute.Type;
                            control.ControlAttribute = attribute;
                            // The summary widget gets a 100* column and every other widget a 50*
                            // one. Example: a labelled summary followed by one labelled other
                            // widget gives columns Auto, 100*, Auto, 50*. After the labels take
                            // their width, summary gets two thirds of the rest and the other
                            // widget one third.
                            if (attribute.Id.Equals("summary"))
                            {
                                sectionGridItemContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
                            }
                            else
                            {
                                sectionGridItemContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Star) });
                            }
                            // The widget takes the column just added, which follows its label
                            // column when a label was made.
                            Grid.SetColumn(uiControl, sectionGridItemContainer.ColumnDefinitions.Count-1);
                            
                            sectionGridItemContainer.Children.Add(uiControl);
                        }
                    }
                    else
                    {
                        if (AttributePresentationId.ShouldIgnorePresentation(attribute.PresentationId))
                        {
                            RTCTrace.Msg(TraceLevel.Warning, "EditorWidgetDictionaryUtil :CreateSectionControls : No presentation is provided for " + attribute.Id + "with presentation id " + attribute.PresentationId);
                        }
                        else
                        {
                            hasUnsupportedControls = true;
                            RTCTrace.Msg(TraceLevel.Error, "EditorWidgetDictionaryUtil :CreateSectionControls : Unable to add presentation for " + attribute.Id + "with presentation id " + attribute.PresentationId);
                        }
                    }
                }
            }
            return sectionGridItemContainer;
        }

        /// <summary>
        /// Gets the label for an control id.
        /// </summary>
        /// <param name="slotControl">The slot control.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        public static Label GetLabelControl(ItemsControl slotControl, DetailsAttribute attribute)
        {
            // The container exists only once the ItemsControl has generated one for this item;
            // before then, or for an item it does not hold, null is returned.
            DependencyObject contentPresenter = slotControl.ItemContainerGenerator.ContainerFromItem(attribute);
            // The first Label found in a depth-first search of the container's visual tree is
            // returned, or null when it has none.
            return contentPresenter == null ? null : FindVisualChild<Label>(contentPresenter);
        }

        /// <summary>
        /// Given an attribute, returns an instance of a control that will be used to edit or display the attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        private static IWorkItemEditorWidget GetControlForAttribute(DetailsAttribute attribute)
        {
            // Work item type is matched by attribute id before the presentation id is looked at,
            // so this attribute always gets the type widget whatever its presentation.
            if (attribute.Id.Equals("workItemType"))
            {
                return new EditorWorkItemTypeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
            }
            // Each case returns a new widget instance, so a widget is never shared between
            // layouts. Widgets that set IsEnabled from IsReadOnly become disabled for read-only
            // attributes; cases that do not set IsEnabled leave the widget's default.
            switch (attribute.PresentationId)
            {
                // Large widgets such as attachments, approvals, lists and trees stretch
                // vertically, while single-value editors are centred vertically in their row.
                case "com.ibm.team.workitem.kind.internal.attachments":
                    return new EditorAttachmentWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.internal.approvals":
                    return new EditorApprovalWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                // Boolean and list checkbox presentations both map to the same checkbox widget.
                case "com.ibm.team.workitem.kind.boolean":
                    return new EditorBooleanCheckBoxWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.internal.category":
                    return new EditorCategoryComboWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.list.checkbox":
                    return new EditorBooleanCheckBoxWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                // A read-only contributor is shown as a text block rather than as a disabled
                // combo; timestamp and text below follow the same rule.
                case "com.ibm.team.workitem.kind.contributor":
                    return attribute.IsReadOnly ? new EditorTextBlockWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) } : new EditorContributorComboWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                // The contributor list and the subscribers presentation both map to the
                // subscribers widget.
                case "com.ibm.team.workitem.kind.contributorList":
                    return new EditorSubscribersWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.decimal":
                    return new EditorDecimalWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.internal.description":
                    return new EditorRichTextWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.internal.discussion":
                    return new EditorDiscussionTreeViewWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.enumeration":
                    return new EditorComboBoxWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.enumerationList":
                    return new EditorEnumerationListWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.enumerationListPicker":
                    return new EditorEnumerationListPickerWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                // These three presentations, and enumeration above, all share the generic combo
                // box widget.
                case "com.ibm.team.workitem.kind.accesscontrol.combo":
                case "com.ibm.team.workitem.kind.item.combo":
                case "com.ibm.team.workitem.kind.internal.deliverable":
                    return new EditorComboBoxWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.apt.kind.internal.estimate":
                    return new EditorEstimateWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.internal.history":
                    return new EditorHistoryWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                // The html presentation uses the same rich text widget as description, but with a
                // minimum height of 200.
                case "com.ibm.team.workitem.kind.html":
                    return new EditorRichTextWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1), MinHeight = 200, IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.integer":
                    return new EditorIntegerWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                // A null return sends the attribute to the caller's no-widget branch, where it is
                // traced and may mark the layout as unsupported.
                case "com.ibm.team.workitem.kind.lineSeparator":
                    return null;
                case "com.ibm.team.workitem.kind.internal.links":
                    return new EditorLinksAttributeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.list":
                    return null;
                // Long, string and cost presentations share the text box widget.
                case "com.ibm.team.workitem.kind.long":
                    return new EditorTextBoxWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.eSignature":
                    return new EditorPassWordWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                // The process area widgets do not set IsEnabled, so they stay enabled for
                // read-only attributes.
                case "com.ibm.team.workitem.kind.processArea":
                    return new EditorProcessAreaWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.processAreaList":
                    return new EditorProcessAreaListWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                // The quick information widget is the only one created without a margin.
                case "com.ibm.team.workitem.kind.internal.quickInformation":
                    return new EditorQuickInformationWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                case "com.ibm.team.workitem.kind.radiogroup":
                    return new EditorRadioGroupWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                // Reference and workItem presentations share the single work item widget.
                case "com.ibm.team.workitem.kind.reference":
                    return new EditorWorkItemWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.workflow.resolution":
                    return new EditorResolutionTypeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.separator":
                    return null;
                case "com.ibm.team.workitem.kind.internal.subscribers":
                    return new EditorSubscribersWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.string":
                    return new EditorTextBoxWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.apt.kind.internal.progress":
                    return new EditorStoryProgressBarWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                // Static text widgets are always enabled, since they display rather than edit.
                case "com.ibm.team.workitem.kind.staticText":
                    return new EditorStaticTextWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = true };
                case "com.ibm.team.workitem.kind.staticRichText":
                    return new EditorStaticHtmlTextWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1), IsEnabled = true };
                case "com.ibm.team.workitem.kind.workflow.state":
                    return new EditorStateTypeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.smallhtml":
                    return new EditorSmallHTMLWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                // A read-only timestamp is shown as text; otherwise a date picker is created.
                case "com.ibm.team.workitem.kind.timestamp":
                    return attribute.IsReadOnly ? new EditorTextBlockWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) } : new EditorDateMonthPickerWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                case "com.ibm.team.apt.kind.internal.timespent":
                    return new EditorTimeSpentWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.timeDuration":
                    return new EditorDurationTextBoxWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.text":
                    return attribute.IsReadOnly ? new EditorTextBlockWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) } : new EditorTextAttributeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                // Team area is always displayed as a text block, read-only or not.
                case "com.ibm.team.workitem.kind.internal.teamarea":
                    return new EditorTextBlockWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.internal.target":
                    return new EditorTargetComboWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.internal.tags":
                    return new EditorTagTextBoxWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                case "com.ibm.team.workitem.kind.workItemList":
                    return new EditorWorkItemListWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.workItem":
                    return new EditorWorkItemWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                case "com.ibm.team.apt.kind.internal.wiki":
                    return new EditorWikiTypeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.tpt.kind.internal.timeSheet":
                    return new EditorTimeSheetWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.item":
                    return new EditorItemTypeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.itemList":
                    return new EditorListAttributeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.apt.kind.internal.constraintdate":
                    return new EditorConstraintTimeWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.internal.valuesetcombo":
                    return new EditorValuesetComboWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.internal.valuesetpicker":
                    return new EditorValuesetPickerWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                case "com.ibm.team.workitem.kind.stringList":
                    return new EditorStringListWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(1) };
                case "com.ibm.team.tpt.kind.cost":
                    return new EditorTextBoxWidget() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1), IsEnabled = !(attribute.IsReadOnly) };
                // The voting widget is created without a horizontal alignment, so it keeps its
                // default instead of stretching.
                case "com.ibm.team.workitem.kind.internal.votes":
                    return new EditorVotingWidget() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(1) };
                // Any presentation id not listed gets no widget and follows the caller's no-widget
                // path.
                default:
                    return null;
            }
        }
      
        public static UIElement CreatePresentationControlsForQueryParameter(QueryParameterWizardData data, QueryAttributePresentation attribute)
        {
            // The returned grid is empty when the attribute is null or its presentation has no
            // query widget.
            Grid sectionGridItemContainer = new Grid() { Margin = new Thickness(5), Name = "sectionItemsControl", VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
            if (attribute != null)
            {

                // Unlike the editor widgets, query widgets get no identity or label assignment
                // here.
                UserControl uiControl = GetControlForQueryAttribute(data, attribute);
                if (uiControl != null)
                {
                    // A single star row lets the widget fill the grid's height.
                    sectionGridItemContainer.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    uiControl.Margin = new Thickness(5);
                    // The grid defines no columns, and WPF treats a column index past the last
                    // defined column as the last one, so the widget ends up in the single implicit
                    // column.
                    Grid.SetColumn(uiControl, 1);
                    Grid.SetRow(uiControl, sectionGridItemContainer.RowDefinitions.Count - 1);
                    sectionGridItemContainer.Children.Add(uiControl);
                }
            }
            return sectionGridItemContainer;
        }

        /// <summary>
        /// Given an attribute, returns an instance of a control that will be used to edit or display the attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        private static UserControl GetControlForQueryAttribute(QueryParameterWizardData data, QueryAttributePresentation attribute)
        {
            // Every query widget is built from the wizard's project area and the attribute, so
            // data must not be null when a known presentation id is given.
            switch (attribute.PresentationId)
            {
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.ListWidget":
                    return new ListWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.FilteredListWidget":
                    return new FilteredListWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.ContributorWidget":
                    return new ContributorWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.TextWidget":
                    return new TextWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.ProcessAreaWidget":
                    return new ProcessAreaWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.ApprovalStateWidget":
                    return new ApprovalStateWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.DateWidget":
                    return new DateWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.TagWidget":
                    return new TagWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.DurationWidget":
                    return new DurationWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.BooleanWidget":
                    return new BooleanWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                // Message presentations and unknown ids return null, leaving the caller's grid
                // empty.
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.MessageWidget":
                    return null;
                case "com.ibm.team.workitem.web.ui.internal.view.queryeditor.widgets.DecimalWidget":
                    return new DecimalWidget(data.ProjectArea, attribute) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(5) };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the quick information block: a slot label above the first attribute that yields a
        /// UserControl widget. Only that one attribute is shown; the rest are ignored.
        /// </summary>
        internal static Grid CreateQuickInfoControls(List<DetailsAttribute> itemControlItems, string slotlabel)
        {
            // The background comes from the standard background, which may be null.
            Grid sectionGridItemContainer = new Grid() { Name = "sectionItemsControl", VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch, Background = WorkItemWidgetsWpfHelper.GetStandardBackground() };
            foreach (DetailsAttribute attribute in itemControlItems)
            {
                // The list may contain null entries; they are skipped.
                DetailsAttribute attribute1 = attribute;
                if (attribute1 != null)
                {
                    // Attributes with no widget are skipped here without a trace and without any
                    // unsupported flag.
                    IWorkItemEditorWidget control = GetControlForAttribute(attribute1);
                    if (control != null)
                    {
                        UserControl uiControl = null;
                        if (control is UserControl)
                        {
                            uiControl = control as UserControl;
                        }
                        if (uiControl != null)
                        {
                            // Auto row 0 for the label and star row 1 for the widget; rows are
                            // added only inside this branch, which runs at most once because of
                            // the break.
                            sectionGridItemContainer.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                            sectionGridItemContainer.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            // The label shows the slot label passed in, not the attribute's own
                            // label, and is created whatever IsLabelNeeded says.
                            TextBlock descLabel = new TextBlock()
                                                      {
                                                          Text = slotlabel,
                                                          HorizontalAlignment = HorizontalAlignment.Stretch,
                                                          VerticalAlignment = VerticalAlignment.Center,
                                                          TextWrapping = TextWrapping.Wrap,
                                                          Focusable = false,
                                                          Tag = attribute1.Id,
                                                          FontSize = 12,
                                                          Foreground = Brushes.SteelBlue
                                                      };
                            // Fixed row indexes are correct here only because the loop stops after
                            // the first widget, so just these two rows exist.
                            Grid.SetRow(descLabel, 0);

                            sectionGridItemContainer.Children.Add(descLabel);
                            // Stored like the other layouts so UpdateVisibility can hide the label
                            // along with the widget.
                            control.LabelContainer = descLabel;
                            control.AttributeIdentifier = attribute1.Id;
                            control.WidgetIdentifier = attribute1.Type;
                            control.ControlAttribute = attribute1;
                            Grid.SetRow(uiControl, 1);
                            sectionGridItemContainer.Children.Add(uiControl);
                            // Stops after the first placed widget, so later attributes get no
                            // widget at all.
                            break;
                        }
                    }
                }

            }

            // Returns an empty grid when no attribute produced a UserControl widget.
            return sectionGridItemContainer;
        }
         
        /// <summary>
        /// Finds the first visual child of a specified type in a visual tree.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj">The dep obj.</param>
        /// <returns></returns>
        private static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            // A null start yields null rather than throwing.
            if (depObj != null)
            {
                // Children are visited in order; each child is tested first and then searched in
                // depth before the next sibling, so the match nearest the front of the tree in
                // that order wins.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    // The is-test also accepts subclasses of T, so a derived type counts as a
                    // match.
                    if (child != null && child is T)
                        return (T)child;
                    // Recursion depth equals the depth of the visual tree under depObj.
                    T childItem = FindVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }
            // Reached when neither depObj nor any descendant is a T.
            return null;
        }
    }
}
