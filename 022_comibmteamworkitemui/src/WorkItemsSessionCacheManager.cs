/*
 * Keeps one WorkItemsSessionCache per project area per repository. Each cache is created on first
 * request and dropped when its project area is logged out or disconnected. A single lazily created
 * instance subscribes to the process event mediator at construction. GetSessionCache and the event
 * handler share the cache dictionary under one lock.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;

namespace com.ibm.team.workitem.ui {
    internal class WorkItemsSessionCacheManager {
        private WorkItemsSessionCacheManager() {
            // Logout and disconnect both go to the same handler, so either event evicts the
            // project area's cache and the next GetSessionCache call builds a fresh one.
            ProcessEventMediator.DefaultInstance.ProjectAreaLoggedOut += new EventHandler<ProjectAreaOperationEventArgs>(processClient_ProjectAreaLoggedOut);
            ProcessEventMediator.DefaultInstance.ProjectAreaDisconnected += new EventHandler<ProjectAreaOperationEventArgs>(processClient_ProjectAreaLoggedOut);
        }

        public static WorkItemsSessionCacheManager DefaultInstance {
            get {
                // Creation happens under the lock so concurrent first callers get the same
                // instance, and the events are subscribed only once through this property.
                lock (lockInstance) {
                    if ( null == instance ) {
                        instance = new WorkItemsSessionCacheManager();
                    }
                }
                return instance;
            }
        }

        public WorkItemsSessionCache GetSessionCache(ProjectAreaWorkingCopy projectArea) {
            // The key is the repository URI followed by the project area's item id, so the same
            // item id on two repositories gets separate caches; the handler builds keys the same
            // way.
            string key = projectArea.Parent.ConnectionInfo.RepositoryURI + projectArea.DTO.ItemId;
            lock (lockCaches) {
                if ( sessionCaches.ContainsKey(key)) {
                    return sessionCaches[key];
                }
                WorkItemsSessionCache workItemsSessionCache = new WorkItemsSessionCache(projectArea);
                sessionCaches.Add(key, workItemsSessionCache);
                return sessionCaches[key];
            }
        }

        private Dictionary<string,WorkItemsSessionCache> sessionCaches = new Dictionary<string,WorkItemsSessionCache>();
        private object lockCaches = new object();
        private void processClient_ProjectAreaLoggedOut(object sender, ProjectAreaOperationEventArgs e) {
            // A null or empty list of project areas leaves every cache in place.
            if ( e.GetProjectAreas() != null && e.GetProjectAreas().Count>0 ) {
                foreach (ProjectAreaWorkingCopy projectArea in e.GetProjectAreas()) {
                    string key = projectArea.Parent.ConnectionInfo.RepositoryURI + projectArea.DTO.ItemId;
                    lock (lockCaches) {
                        if ( sessionCaches.ContainsKey(key)) {
                            sessionCaches.Remove(key);
                        }
                    }
                }
            }
        }

        static WorkItemsSessionCacheManager instance = null;
        static object lockInstance = new object();
    }
}
