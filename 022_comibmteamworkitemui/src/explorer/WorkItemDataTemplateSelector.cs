/*
 * Chooses how each cell of a work item list column is drawn in WPF. Each selector instance serves
 * one column, named by the property name given to the constructor. SelectTemplate classifies that
 * column with GetDataType and builds a fresh DataTemplate whose visual tree comes from one of the
 * factory helpers. The helpers create TextBlock, Image, HyperLinkTextBlock, WrapPanel or Grid
 * factories. Their values are bound to a path from GetPropertyPath and routed through
 * WorkItemAttributeConverter, with the converter parameter picking text, icon, hyperlink or
 * current-item output. Summary and type cells also read the list view's selection, the current
 * work item and the signed-in contributor when the template is built, so those styles stay fixed
 * until a template is selected again.
 */
namespace com.ibm.team.workitem.ui.explorer
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.workitem.common;
    using com.ibm.team.workitem.common.query;
    using com.ibm.team.workitem.ui.utils;
    using com.ibm.team.workitem.ui.utils.converters;
    using TextBox = System.Windows.Controls.TextBox;
    using com.ibm.team.workitem.ui.workitemhistory.currentwork;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.workitem.ui.wrappers;
    using com.ibm.team.workitem.common.model;
    using System.Linq;
    using com.ibm.team.repository;
    using Grid = System.Windows.Controls.Grid;

    /// <summary>
    /// One instance per column; the column name, list view and repository are held for the life of
    /// the selector and read on every SelectTemplate call.
    /// </summary>
    public class WorkItemDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Cell layouts that GetDataType can choose; SelectTemplate has one case for each value.
        /// </summary>
        public enum DataType
        {
            SUMMARY,
            TYPE_ICONS,
            ICON_ONLY,
            LABEL_ONLY,
            ICON_AND_LABEL,
            HYPERLINK
        }

        private static readonly WorkItemListViewItem WorkitemListItemStaticInstance = new WorkItemListViewItem();

        private readonly string columnPropertyName = string.Empty;
        /// <summary>
        /// Used only by the summary cell, for the connection URI passed to read-state tracking and
        /// to look up the signed-in contributor.
        /// </summary>
        private readonly ITeamRepository repository;
        /// <summary>
        /// Its SelectedItems are read each time a template is built, to decide whether custom
        /// foreground colors should be applied.
        /// </summary>
        private readonly ListView workItemListView;

        public WorkItemDataTemplateSelector(string columnPropertyName, ListView workItemListView, ITeamRepository repository)
        {
            // The column name fixes the column for the selector's whole life; every classification
            // and binding path below is keyed on it.
            this.columnPropertyName = columnPropertyName;
            this.workItemListView = workItemListView;
            this.repository = repository;
        }


        public string ColumnPropertyName
        {
            get { return columnPropertyName; }
        }

        public ITeamRepository Repository
        {
            get
            {
                return this.repository;
            }
        }

        /// <summary>
        /// Builds a new template on every call rather than reusing one, because the result depends
        /// on the row's attributes and on selection and current-item state at that moment. The item
        /// is cast directly, so an item that is not a WorkItemListViewItem raises an
        /// InvalidCastException.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate dataTemplate = new DataTemplate();
            //presenter is the WorkItemListViewItem
            WorkItemListViewItem workItem = (WorkItemListViewItem)item;

            DataType dataType = GetDataType(workItem);
            switch (dataType)
            {
                case DataType.ICON_ONLY:
                    dataTemplate.VisualTree = GetImageElement(workItem, ColumnPropertyName);
                    break;
                case DataType.ICON_AND_LABEL:
                    dataTemplate.VisualTree = GetImageAndTextElement(workItem, ColumnPropertyName);
                    break;
                case DataType.LABEL_ONLY:
                    // Comment columns get a tooltip with the full text. Any other label column
                    // falls back to a gray not-available placeholder when the row lacks the
                    // attribute.
                    switch (ColumnPropertyName)
                    {
                        case "internalComments":
                            dataTemplate.VisualTree = GetTextElement(workItem, ColumnPropertyName, true);
                            break;
                        default:
                            dataTemplate.VisualTree = workItem.ContainsAttribute(ColumnPropertyName) ? GetTextElement(workItem, ColumnPropertyName, false) : GetTextElement(workItem);
                            break;
                    }
                    break;
                case DataType.SUMMARY:
                    dataTemplate.VisualTree = GetSummaryTemplate(workItem);
                    break;
                case DataType.TYPE_ICONS:
                    dataTemplate.VisualTree = GetWorkItemTypeTemplate(workItem, columnPropertyName);
                    break;
				case DataType.HYPERLINK:
					dataTemplate.VisualTree = GetDataAsHyperLinkElement(workItem, ColumnPropertyName);
					break;
            }

            return dataTemplate;
        }




        /// <summary>
        /// Checks run in a fixed order and the first match wins. A name on both the icon-only and
        /// icon-and-label lists is drawn icon-only, and a custom attribute is drawn with icon and
        /// label before the additional-attribute and link checks are reached. Among additional
        /// attributes, only internalComments becomes LABEL_ONLY; every other one becomes HYPERLINK.
        /// </summary>
        public DataType GetDataType(WorkItemListViewItem workItem)
        {
            DataType result;

            if (ColumnPropertyName == "summary")
            {
                result = DataType.SUMMARY;
            }
            else if (ColumnPropertyName == "workItemType")
            {
                result = DataType.TYPE_ICONS;
            }
            else if (WorkItemListViewItemHelper.ICON_ONLY_ATTRIBUTES.Contains(ColumnPropertyName))
            {
                result = DataType.ICON_ONLY;
            }
            else if (WorkItemListViewItemHelper.ICON_AND_LABEL_ATTRIBUTES.Contains(ColumnPropertyName) ||
              (workItem != null ? workItem.IsCustomAttribute(ColumnPropertyName) : IWorkItem.IsKnownProperty(ColumnPropertyName)))
            {
                result = DataType.ICON_AND_LABEL;
            }
            else if (WorkItemListViewItem.GetAdditionalAttributes().ContainsKey(ColumnPropertyName))
            {
                switch (ColumnPropertyName)
                {
                    case "internalComments":
                        result = DataType.LABEL_ONLY;
                        break;
                    default:
                        result = DataType.HYPERLINK;
                        break;
                }
            }
            else if (workItem != null && workItem.IsLinkAttribute(ColumnPropertyName))
            {
                result = DataType.HYPERLINK;
            }
            else
            {
                result = DataType.LABEL_ONLY;
            }
            
            return result;
        }

    #region Columns Data Formatter

    /// <summary>
    /// The converter receives "HyperLink", and its output feeds the block's AttributeValue property
    /// rather than plain text.
    /// </summary>
    private FrameworkElementFactory GetDataAsHyperLinkElement(WorkItemListViewItem workItemList, string colPropertyName)
    {
      var textBlockElement = new FrameworkElementFactory(typeof(HyperLinkTextBlock));

      var bind = new Binding();
      bind.Path = new PropertyPath(GetPropertyPath(workItemList, colPropertyName));
      bind.Converter = WorkItemAttributeConverter.Instance;
      bind.ConverterParameter = "HyperLink";

      textBlockElement.SetBinding(HyperLinkTextBlock.AttributeValueProperty, bind);

      return textBlockElement;
    }
    #endregion
    //VisualTree Swithcers

    private static FrameworkElementFactory GetImageElement(WorkItemListViewItem workItemList, string colPropertyName)
    {
      // The Image source is bound through the converter with "Icon". Stretch.None keeps the icon
      // at its own pixel size instead of scaling it to the cell.
      var borderFactory = new FrameworkElementFactory(typeof(Image));

      var bind = new Binding();
      bind.Path = new PropertyPath(GetPropertyPath(workItemList, colPropertyName));
      bind.Converter = WorkItemAttributeConverter.Instance;
      bind.ConverterParameter = "Icon";
      
      borderFactory.SetBinding(Image.SourceProperty, bind);
      borderFactory.SetValue(Image.StretchProperty, Stretch.None);

      return borderFactory;
    }

    /// <summary>
    /// shouldTrim adds a tooltip built from the same path and converter, so text cut off with an
    /// ellipsis can still be read in full. Without it, no tooltip is set.
    /// </summary>
    private static FrameworkElementFactory GetTextElement(WorkItemListViewItem workItemList, string colPropertyName, bool shouldTrim = false)
    {
      var textBlockElement = new FrameworkElementFactory(typeof(TextBlock));
      
      var bind = new Binding();
      bind.Path = new PropertyPath(GetPropertyPath(workItemList, colPropertyName));
      bind.Converter = WorkItemAttributeConverter.Instance;
      bind.ConverterParameter = "Text";
      
      textBlockElement.SetBinding(TextBlock.TextProperty, bind);
      if (shouldTrim)
      {
        var tooltip = new Binding();
        tooltip.Path = new PropertyPath(GetPropertyPath(workItemList, colPropertyName));
        tooltip.Converter = WorkItemAttributeConverter.Instance;
        tooltip.ConverterParameter = "Text";
        textBlockElement.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
        textBlockElement.SetValue(TextBlock.ToolTipProperty, tooltip);
      }
      
      // Ellipsis trimming is applied to every text cell, whether or not a tooltip was added.
      textBlockElement.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

      return textBlockElement;
    }

    /// <summary>
    /// Places the icon before its label in a WrapPanel. The label uses the default shouldTrim of
    /// false, so it has no tooltip.
    /// </summary>
    private static FrameworkElementFactory GetImageAndTextElement(WorkItemListViewItem workItemList, string colPropertyName)
    {
      var wrapPanel = new FrameworkElementFactory(typeof(WrapPanel));
      

      var imageElement = GetImageElement(workItemList, colPropertyName);
      wrapPanel.AppendChild(imageElement);

      var textElement = GetTextElement(workItemList, colPropertyName);
      wrapPanel.AppendChild(textElement);
      
      return wrapPanel;
    }


    /// <summary>
    /// Placeholder for a column the row does not hold: it shows the not-available resource text as
    /// a fixed value, not a binding.
    /// </summary>
    private FrameworkElementFactory GetTextElement(WorkItemListViewItem workItem)
    {
      var textBlockElement = new FrameworkElementFactory(typeof(TextBlock));
      textBlockElement.SetValue(TextBlock.TextProperty, WorkItemUIResources.AttributeLabelProvider_NOT_AVAILABLE);

      // Selection is read once here. Gray is left off a selected row so the list's selection
      // colors show, and it does not change later unless the template is rebuilt.
      var isSelected = workItemListView.SelectedItems != null && workItemListView.SelectedItems.Contains(workItem);
      if (!isSelected)
      {
        textBlockElement.SetValue(TextBlock.ForegroundProperty, Brushes.Gray);
      }

      textBlockElement.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
      textBlockElement.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);


      return textBlockElement;
    }

    /// <summary>
    /// Gathers four style flags at build time: whether the item is marked read for this repository
    /// URI, whether its Owner equals the signed-in contributor's name, whether the row is selected,
    /// and whether it is the current work item.
    /// </summary>
    private FrameworkElementFactory GetSummaryTemplate(WorkItemListViewItem workItem)
    {
        string repositoryURI = Repository.ConnectionInfo.RepositoryURI;

    WorkItemReadStateTracker workItemReadStateTracker = new WorkItemReadStateTracker(workItem, repositoryURI);

    ITeamRepositoryClient testClient = TeamPlatform.GetTeamRepositoryClient();
    Contributor testContributor = testClient.GetCurrentLoggedInContributor(Repository);
    string testContributorName = testContributor != null ? testContributor.Name : string.Empty;
    bool testMarkedRead = workItemReadStateTracker.isMarkedRead();
    bool testOwnerFont = workItem.Owner == testContributorName;

    bool isSelected = false;
      if (this.workItemListView.SelectedItems != null)
      {
        isSelected = this.workItemListView.SelectedItems.Contains(workItem);
      }
    
      bool isCurrentWorkItem = IsCurrentWorkItem(workItem);

      return GetSummaryTextElement(testMarkedRead, testOwnerFont, isSelected, isCurrentWorkItem);
    }

    /// <summary>
    /// Summary text binds to the fixed "Summary" path rather than going through GetPropertyPath.
    /// Unread items are bold. Foreground is only set for unselected rows, and current work item
    /// wins over ownership. For example, an unread item owned by the signed-in user that is neither
    /// selected nor current is bold steel blue; the same item as the current work item is bold
    /// strong blue.
    /// </summary>
    private static FrameworkElementFactory GetSummaryTextElement(bool markedRead, bool ownerFont, bool selected, bool currentFont)
    {
      var textBlockElement = new FrameworkElementFactory(typeof(TextBlock));

      var bind = new Binding();
      bind.Path = new PropertyPath("Summary");
      bind.Converter = WorkItemAttributeConverter.Instance;
      bind.ConverterParameter = "Text";
      
      textBlockElement.SetBinding(TextBlock.TextProperty, bind);
      
      textBlockElement.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
      textBlockElement.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

      textBlockElement.SetValue(TextBlock.FontWeightProperty, markedRead ? FontWeights.Normal : FontWeights.Bold);

      // setting the foreground color using the assigned themed colors.
      if (!selected)
      {
        if (currentFont)
        {
          textBlockElement.SetValue(TextBlock.ForegroundProperty, ThemeColorProvider.GetThemedColor("VizSurfaceStrongBlueDarkKey").Brush);
        }
        else
        {
          textBlockElement.SetValue(TextBlock.ForegroundProperty, ownerFont ? ThemeColorProvider.GetThemedColor("VizSurfaceSteelBlueDarkKey").Brush : ThemeColorProvider.GetThemedColor("WindowTextKey").Brush);
        }
      }
      

      return textBlockElement;
    }

    /// <summary>
    /// Returns the Column Property Name to be used as Key for Assembling of Column Elements
    /// Key Can be one of the Predefined Attributes or Additional Attributes in <see cref="WorkItemListViewItem"/>
    /// </summary>
    /// <param name="workItemList"></param>
    /// <param name="colPropertyName"></param>
    /// <returns></returns>
    public static string GetPropertyPath(WorkItemListViewItem workItemList, string colPropertyName)
    {
      // Predefined names map through that dictionary to the row property to bind. Additional
      // attributes are checked next, and anything else becomes an indexer path or null.
      if (WorkItemListViewItem.GetPredefinedAttributes().ContainsKey(colPropertyName))
      {
        return WorkItemListViewItem.GetPredefinedAttributes()[colPropertyName];
      }
      else if (WorkItemListViewItem.GetAdditionalAttributes().ContainsKey(colPropertyName))
      {
        return WorkItemListViewItem.GetAdditionalAttributes()[colPropertyName];
      }
      else
      {
        return GetSupportedAttributes(workItemList, colPropertyName);
      }
    }

    /// <summary>
    /// Returns the Column Property Name to be used as Key for Assembling of Column Elements
    ///  - if the column corresponds to a known attribute on the work item.  Custom Attributes
    /// and their values need to be retrieve via the CustomAttributes indexer, where Additional 
    /// Attributes can be looked up via a dictionary directly as all information is already 
    /// available.
    /// </summary>
    /// <param name="workItemList">WOrkItem from which a custom attribute needs to be extracted
    /// for the column corresponding to <param name="colPropertyName"/> </param>
    /// <param name="colPropertyName">Custom Property Name already checked agnist <see cref="WorkItemListViewItem"/>PredefinedAttributes
    /// and AdditionalAttributes</param>
    /// <returns></returns>
    private static string GetSupportedAttributes(WorkItemListViewItem workItemList, string colPropertyName)
    {
        // For example, a custom attribute named foo yields the binding path CustomAttributes[foo].
        // Custom is checked before link, and null is returned when there is no row or the name is
        // neither.
        if (workItemList != null)
        {
            if (workItemList.IsCustomAttribute(colPropertyName))
            {
                return String.Format("CustomAttributes[{0}]", colPropertyName);
            }
            else if (workItemList.IsLinkAttribute(colPropertyName))
            {
                return String.Format("LinkAttributes[{0}]", colPropertyName);
            }
        }
        return null;
    }

    /// <summary>
    /// Places the type icon in a Grid. For the current work item, a second image from the
    /// converter's "Current" output is added. The Grid defines no rows or columns, so both images
    /// share one cell and the later one is drawn on top, pinned to the bottom left.
    /// </summary>
    private FrameworkElementFactory GetWorkItemTypeTemplate(WorkItemListViewItem workItem, string colPropertyName)
    {
      FrameworkElementFactory gridPanel = new FrameworkElementFactory(typeof(Grid));

      FrameworkElementFactory imageElement = GetImageElement(workItem, colPropertyName);
      gridPanel.SetValue(Grid.ColumnProperty, 1);
      gridPanel.AppendChild(imageElement);

      if (workItem != null && IsCurrentWorkItem(workItem))
      {
        FrameworkElementFactory currentImageElement = GetCurrentImageElement(workItem, colPropertyName);
        gridPanel.SetValue(Grid.ColumnProperty, 1);
        currentImageElement.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
        currentImageElement.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Bottom);
        gridPanel.AppendChild(currentImageElement);
      }

      return gridPanel;
    }

    /// <summary>
    /// Matches by ItemId against the current work item held by
    /// CurrentWorkItemManager.DefaultInstance, and returns false when there is none.
    /// </summary>
    private bool IsCurrentWorkItem(WorkItemListViewItem workItem)
    {
      WorkItemHistoryWrapper currentHistoryItem = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;

      if (currentHistoryItem != null && currentHistoryItem.ItemId == workItem.ItemId)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Same as GetImageElement except the converter parameter is "Current", so the converter is
    /// asked for its "Current" output rather than the attribute icon.
    /// </summary>
    private static FrameworkElementFactory GetCurrentImageElement(WorkItemListViewItem workItemList, string colPropertyName)
    {
      var borderFactory = new FrameworkElementFactory(typeof(Image));

      var bind = new Binding();
      bind.Path = new PropertyPath(GetPropertyPath(workItemList, colPropertyName));
      bind.Converter = WorkItemAttributeConverter.Instance;
      bind.ConverterParameter = "Current";

      borderFactory.SetBinding(Image.SourceProperty, bind);
      borderFactory.SetValue(Image.StretchProperty, Stretch.None);

      return borderFactory;
    }
  }
}
