/*
 * Defines event argument classes for links added in an editor links tab and for work item
 * attribute changes, plus a mediator that raises the attribute change event. The mediator builds a
 * WorkItemAttributePropertyChangedEventArgs and passes it through a plain EventHandler.
 * Subscribers must therefore cast the EventArgs to read the attribute id, value and item id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.utils;

namespace com.ibm.team.workitem.ui.workitemhistory.events
{
    public class EditorLinksTabLinkAddedEventArgs : EventArgs
    {
        public EditorLinksTabLinkAddedEventArgs(EditorLinksDataFields linkGroupItem, object workItems, string parentId)
        {
            LinkFields = linkGroupItem;
            LinksData = workItems;
            ParentItemId = parentId;
        }

        public EditorLinksDataFields LinkFields { get; private set; }
        /// <summary>
        /// Typed as object, so a handler must know the concrete type the raiser passed and cast to
        /// it.
        /// </summary>
        public object LinksData { get; private set; }
        public string ParentItemId { get; private set; }
    }

    public class EditorLinksTabCALMLinkAddedEventArgs : EventArgs {
        private readonly List<OSLCLinkReturnParams> workItemItemIds;
        private readonly string linkGroupId;
        private readonly bool isEndSource;
        private readonly string parentItemId;

        public EditorLinksTabCALMLinkAddedEventArgs(string linkGroupId, List<OSLCLinkReturnParams> workItems, bool isSource, string parentId)
        {
            this.linkGroupId = linkGroupId;
            // Stores the caller's list reference without copying it, so later changes to that list
            // show through WorkItemItemIds even though the field is readonly.
            workItemItemIds = workItems;
            isEndSource = isSource;
            parentItemId = parentId;
        }
        
        public string LinkGroupId {
            get {
                return this.linkGroupId;
            }
        }

        public List<OSLCLinkReturnParams> WorkItemItemIds {
            get
            {
                return this.workItemItemIds;
            }
        }

        public bool IsEndSource {
            get
            {
                return this.isEndSource;
            }
        }

        public string ParentItemId {
            get
            {
                return this.parentItemId;
            }
        }
    }
    
    public class WorkItemAttributePropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public WorkItemAttributePropertyChangedEventArgs(string atributeId,  string valueItemId, string workItem_ItemId)
            : base(atributeId) {
            PropertyAttributeId = atributeId;
            PropertyAttributeValue = valueItemId;
            WorkItemItemId = workItem_ItemId;
        }

        public string PropertyAttributeId { get; private set; }
        public string PropertyAttributeValue { get; private set; }
        public string WorkItemItemId { get; private set; }
    }

    public class WorkItemAttributePropertyChangedEventMediator
    {
        public event EventHandler OnEditorAttributePropertyValueChanged;

        public void RaiseOnEditorAttributePropertyValueChangedEvent(string attributeId,string changedValue, string itemId)
        {
            WorkItemAttributePropertyChangedEventArgs eventArgs = new WorkItemAttributePropertyChangedEventArgs(attributeId, changedValue, itemId);
            // With no subscriber attached, the call does nothing beyond creating the args object.
            if (null != OnEditorAttributePropertyValueChanged)
                OnEditorAttributePropertyValueChanged(this, eventArgs);
        }
    }
}
