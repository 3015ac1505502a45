/*
 * A node in the work item history tree whose styling follows two states of the item it wraps. A
 * resolved item gets strikethrough text and a resolve overlay; the current item gets italic,
 * semi-bold text and a current overlay. The constructor computes both flags from the handle.
 * IsCurrent is then kept up to date by listening to property changes on
 * CurrentWorkItemManager.DefaultInstance. Each style property raises PropertyChanged so bound
 * views refresh. Only handles that are a WorkItemHistoryWrapper can turn either flag on.
 */
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.web;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.common.workflow;
using com.ibm.team.workitem.ui.workitemhistory.currentwork;
using com.ibm.team.workitem.ui.wrappers;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;


namespace com.ibm.team.workitem.ui.workitemhistory.data
{
    public class WIHistoryTreeItem : TreeItem, IWorkItemHistoryTreeItem
    {
        /// <summary>
        /// Both flags start false, and their setters act only on a change, so styles are applied
        /// only once a state first turns true; until then the style fields keep their default
        /// values.
        /// </summary>
        private bool isResolved = false;
        private bool isCurrent = false;
       
        /// <summary>
        /// Shared by both flags, so whichever setter changed last decides the overlay.
        /// </summary>
        private System.Uri overlay;
        private WIHistoryTreeItemType type;
       
        private FontWeight fontWeight;
        private FontStyle fontStyle;
        private Brush fontColor;
        private TextDecorationCollection textDecoration;

        public WIHistoryTreeItem(string displayName, WIHistoryTreeItemType type, TreeItem parent)
            : this(displayName, type, parent, null)
        {
        }

        /// <summary>
        /// The base receives an icon URI computed from the type and handle. The body subscribes
        /// through PropertyChangedEventManager, which holds the handler weakly, and the empty
        /// property name listens to every property change.
        /// </summary>
        public WIHistoryTreeItem(string displayName, WIHistoryTreeItemType witype, TreeItem parent, object ohandle)
            : base(displayName,
                    new WIHistoryTreeUtil().GetIconUri(witype, ohandle),
                    parent,
                    ohandle
            )
        {
            type = witype;
            // IsResolved is set before IsCurrent, so an item that is both resolved and current
            // ends up with the current overlay.
            IsResolved = GetResolvedStatus(ohandle);
            IsCurrent = GetCurrentStatus(ohandle);
           
            // track changes to the currentworkitem
            PropertyChangedEventManager.AddHandler(CurrentWorkItemManager.DefaultInstance, DefaultInstance_PropertyChanged, string.Empty);
        }

        /// <summary>
        /// This method is used to search for the child work item. The child work item should
        /// be in the children collection of this component
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public WIHistoryTreeItem FindComponentChild(string itemId)
        {
            // Searches only when this node wraps a WorkItemHistoryWrapper. It scans direct
            // children only and returns the first one whose ItemId is equal in an ordinal
            // comparison; otherwise it returns null.
            if (Handle is WorkItemHistoryWrapper)
            {
                foreach (TreeItem item in Items)
                {
                    WIHistoryTreeItem tempTreeItem;
                    if ((tempTreeItem = item as WIHistoryTreeItem) != null &&
                        (tempTreeItem.Handle is WorkItemHistoryWrapper))
                    {
                        WorkItemHistoryWrapper wrapper = tempTreeItem.Handle as WorkItemHistoryWrapper;
                        if (wrapper.ItemId.Equals(itemId))
                        {
                            return tempTreeItem;
                        }
                    }
                }
            }

            return null;
        }


        public WIHistoryTreeItemType Type
        {
            get
            {
                return type;
            }
        }

        public bool IsResolved
        {
            get { return isResolved; }
            set
            {
                // Setting the same value changes no overlay or decoration and raises no
                // PropertyChanged.
                if (isResolved != value)
                {
                    isResolved = value;
                    this.Overlay = GetOverlayResolvedIcon(value);
                    this.TextDecoration = GetResolvedTextDecoration(value);
                   
                }
            }

        }

        public bool IsCurrent
        {
            get { return isCurrent; }
            set
            {
                if (isCurrent != value)
                {
                    isCurrent = value;
                    // Replaces any resolve overlay; turning false sets the overlay to null.
                    this.Overlay = GetOverlayCurrentIcon(value);
                    this.FontStyle = GetCurrentFontStyle(value);
                    this.FontWeight = GetCurrentFontWeight(value);
                }
            }
        }

        public Uri Overlay        
        {
            get { return overlay; }
            set
            {
                overlay = value;
                this.OnPropertyChanged("Overlay");
            }
        }

        public FontWeight FontWeight
        {
            get { return fontWeight; }
            set
            {
                fontWeight = value;
                this.OnPropertyChanged("FontWeight");
            }
        }


        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set
            {
                fontStyle = value;
                this.OnPropertyChanged("FontStyle");
            }
        }


        public Brush FontColor
        {
            get
            {
                // A null color falls back to black.
                return fontColor == null ? Brushes.Black : fontColor;
            }
            set
            {
                fontColor = value;
                this.OnPropertyChanged("FontColor");
            }
        }

        public TextDecorationCollection TextDecoration
        {
            get { return textDecoration; }
            set
            {
                textDecoration = value;
                this.OnPropertyChanged("TextDecoration");
            }
        }

        /// <summary>
        /// Current means the same ItemId and the same RepositoryURL as the manager's current item.
        /// Any exception, such as a null ItemId, is traced and gives false.
        /// </summary>
        private bool GetCurrentStatus(object ohandle)
        {
            bool current = false;

            if (ohandle is WorkItemHistoryWrapper)
            {
                WorkItemHistoryWrapper wrapper = ohandle as WorkItemHistoryWrapper;
                WorkItemHistoryWrapper currentWIWrapper = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;

                // We should check both item id and repository
                try
                {
                    if (wrapper != null &&
                        currentWIWrapper != null &&
                        wrapper.ItemId.Equals(currentWIWrapper.ItemId) &&
                        wrapper.RepositoryURL.Equals(currentWIWrapper.RepositoryURL))
                    {
                        current = true;
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Error, "WIHistoryTreeItem:GetCurretStatus - " + e.Message);
                }
            }

            return current;

        }

        private bool GetResolvedStatus(object ohandle)
        {
            bool resolved = false;
            if (ohandle is WorkItemHistoryWrapper)
            {
                WorkItemHistoryWrapper wrapper = ohandle as WorkItemHistoryWrapper;

                try
                {
                    // && binds tighter than ||, so the test reads as: a state whose group is above
                    // 0 and equals WorkFlowInfo.CLOSED_STATES, or a resolution with a non-null
                    // identifier. A resolution identifier alone is enough.
                    if ((wrapper.State != null && wrapper.State.StateGroup > 0) &&
                        (wrapper.State.StateGroup.Equals(WorkFlowInfo.CLOSED_STATES)) ||
                        ((wrapper.Resolution != null) && (wrapper.Resolution.Identifier != null)))
                    {
                        resolved = true;
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Error, "WIHistoryTreeItem:GetResolvedStatus - " + e.Message);
                }
            }

            return resolved;
        }

        /// <summary>
        /// The flag is cleared on a change of the manager's CurrentWorkItem, and set again only when
        /// the current work item matches this node.
        /// </summary>
        private void DefaultInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;

            // Only a change named CurrentWorkItem is acted on.
            if (propertyName != null && propertyName.Equals("CurrentWorkItem"))
            {
                // When the node stays current, the flag goes false and then true, so the overlay
                // and font properties raise PropertyChanged twice.
                this.IsCurrent = false;
                WorkItemHistoryWrapper currentWI = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;

                if (this.Handle != null
                    && this.Handle is WorkItemHistoryWrapper
                    && currentWI != null)
                {
                    WorkItemHistoryWrapper wrapper = this.Handle as WorkItemHistoryWrapper;
                    // Same ItemId and repository test as GetCurrentStatus.
                    if (wrapper.ItemId.Equals(currentWI.ItemId) &&
                                wrapper.RepositoryURL.Equals(currentWI.RepositoryURL))
                    {
                        this.IsCurrent = true;
                    }
                }
            }
        }

        private TextDecorationCollection GetResolvedTextDecoration(bool value)
        {
            if (value)
            {
                // Resolved items are struck through; null removes the decoration.
                return TextDecorations.Strikethrough;
            }
            return null;
        }


        private FontWeight GetResolvedFontWeight(bool value)
        {
            if (value)
            {
                return FontWeights.Thin;
            }
            return FontWeights.Normal;
        }

        private FontStyle GetResolvedFontStyle(bool value)
        {
            if (value)
            {
                return FontStyles.Italic;
            }
            return FontStyles.Italic;
        }

        private Brush GetCurrentFontColor(bool value)
        {
            if (value)
            {
                return Brushes.DeepSkyBlue;
            }
            return Brushes.Black;
        }

        private FontStyle GetCurrentFontStyle(bool value)
        {
            if (value)
            {
                // The current item renders italic, and every other item normal.
                return FontStyles.Italic;
            }
            return FontStyles.Normal;
        }

        private FontWeight GetCurrentFontWeight(bool value)
        {
            if (value)
            {
                // The current item renders semi-bold, and every other item normal.
                return FontWeights.SemiBold;
            }
            return FontWeights.Normal;
        }


        private Uri GetOverlayResolvedIcon(bool value)
        {
            if (value)
            {
                // Image taken from WorkItemImagePool under EnabledIcons/; false returns null,
                // which clears the overlay.
                return WorkItemImagePool.GetImageUri("resolve_ovr.gif", "EnabledIcons/");
            }
            return null;
        }

        private Uri GetOverlayCurrentIcon(bool value)
        {
            if (value)
            {
                // Image taken from WorkItemImagePool under EnabledIcons/; false returns null,
                // which clears the overlay.
                return WorkItemImagePool.GetImageUri("current_ovr.gif", "EnabledIcons/");
            }
            return null;
        }


    }


   
}
