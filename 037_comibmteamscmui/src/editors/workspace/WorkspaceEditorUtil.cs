/*
 * Helpers that find the first component or flow-target item in a list that matches an id or name,
 * then remove it or rename it. Each one scans the list in order, stops at the first match, and
 * changes the collection only after the loop ends, so the list is never modified while it is being
 * enumerated.
 */
using System.Collections.Generic;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.itemssources;

namespace com.ibm.team.scm.ui.editors.workspace {
    class WorkspaceEditorUtil {

        internal static void RemoveComponentById(WorkerThreadObservableCollection<ListBox_ComponentDetailItem> childList, string compId){
            ListBox_ComponentDetailItem toBeRemoved = null;
            foreach(ListBox_ComponentDetailItem item in childList) {
                // Items with a null ComponentId are skipped, so removal by id never touches
                // components that have no id yet.
                if(item.ComponentId != null && item.ComponentId.Equals(compId)) {
                    toBeRemoved = item;
                    break;
                }
            }
            if(toBeRemoved != null) {
                childList.Remove(toBeRemoved);
            }
        }    
        
        internal static void RemoveFlowTargetById(WorkerThreadObservableCollection<ListBox_FlowTargetDetailItem> childList, string flowId) {
            ListBox_FlowTargetDetailItem toBeRemoved = null;
            foreach (ListBox_FlowTargetDetailItem item in childList) {
                // Handle is dereferenced without a check, so every flow-target item must have one.
                if (item.Handle.ItemId != null && item.Handle.ItemId.Equals(flowId)) {
                    toBeRemoved = item;
                    break;
                }
            }
            if (toBeRemoved != null) {
                childList.Remove(toBeRemoved);
            }
        } 
        
        internal static void RemoveComponentByName(WorkerThreadObservableCollection<ListBox_ComponentDetailItem> childList, string name){
            List<ListBox_ComponentDetailItem> toBeRemoved = new List<ListBox_ComponentDetailItem>();
            foreach(ListBox_ComponentDetailItem item in childList) {
                // Only items without an id are matched by name. Because of the break, the list
                // collects at most one item.
                if(item.ComponentId == null && item.Name.Equals(name)) {
                    toBeRemoved.Add(item);
                    break;
                }
            }
            foreach(ListBox_ComponentDetailItem toRemove in toBeRemoved) {
                childList.Remove(toRemove);
            }
        }

        internal static void RenameComponent(WorkerThreadObservableCollection<ListBox_ComponentDetailItem> childList, string componentId, string newName) {
            ListBox_ComponentDetailItem toBeRenamed = null;
            foreach (ListBox_ComponentDetailItem item in childList) {
                if (item.ComponentId != null && item.ComponentId.Equals(componentId)) {
                    toBeRenamed = item;
                    break;
                }
            }
            if (toBeRenamed != null) {
                // Removing and re-adding moves the renamed item to the end: renaming A in [A, B,
                // C] gives [B, C, A].
                toBeRenamed.Rename(newName);
                childList.Remove(toBeRenamed);
                childList.Add(toBeRenamed);
            }
        }
    }
}
