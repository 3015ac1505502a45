/*
 * Keeps two most-recently-used lists for one session, one of target items and one of categories,
 * each capped at ten entries with the newest at index 0. Adding an entry whose Id is already in
 * the list leaves the list unchanged, so a repeat is not moved to the front. Each list has its own
 * lock object for adding. The read properties return copies of the lists.
 */
using System.Collections.Generic;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.process.common;

namespace com.ibm.team.workitem.ui {
    /**
     * This class keeps the state of the work item history for a particular session indexed by process area
     */
    internal class WorkItemsSessionCache {
        /// <summary>
        /// Caps the target list. When a new target arrives and the list already holds 10, the entry
        /// at index 9 (the oldest) is dropped before the insert at index 0.
        /// </summary>
        private const int MAX_ITERATIONS_IN_CACHE = 10;
        private const int MAX_CATEGORIES_IN_CACHE = 10;

        private ProjectAreaWorkingCopy projectArea;

        private List<UIItemDTO> mruTargets = new List<UIItemDTO>();
        private object lockTargets = new object();

        private List<UIItemDTO> mruCategories = new List<UIItemDTO>();
        private object lockCategories = new object();

        internal WorkItemsSessionCache(ProjectAreaWorkingCopy projectArea) {
            this.projectArea = projectArea;
        }

        internal void AddCategory(UIItemDTO category) {
            lock (lockCategories) {
                foreach (var mruCategory in mruCategories) {
                    if (mruCategory.Id.Equals(category.Id)) {
                        return;
                    }
                }
                // Example: with ten categories cached, the one at index 9 is removed and the new
                // one goes to index 0, so the count stays at ten.
                if (mruCategories.Count == MAX_CATEGORIES_IN_CACHE) {
                    mruCategories.RemoveAt(MAX_CATEGORIES_IN_CACHE - 1);
                }
                mruCategories.Insert(0, category);
            }
        }

        internal void AddTarget(UIItemDTO target) {
            lock (lockTargets) {
                foreach (var mruTarget in mruTargets) {
                    if (mruTarget.Id.Equals(target.Id)) {
                        return;
                    }
                }
                if (mruTargets.Count == MAX_ITERATIONS_IN_CACHE) {
                    mruTargets.RemoveAt(MAX_ITERATIONS_IN_CACHE - 1);
                }
                mruTargets.Insert(0, target);
            }
        }

        /// <summary>
        /// Builds a fresh list on each read, so a caller that changes the returned list does not
        /// change the cache.
        /// </summary>
        internal List<UIItemDTO> MRUTargets {
            get {
                List<UIItemDTO> list = new List<UIItemDTO>();
                list.AddRange(mruTargets);
                return list;
            }
        }

        internal List<UIItemDTO> MRUCategories {
            get {
                List<UIItemDTO> list = new List<UIItemDTO>();
                list.AddRange(mruCategories);
                return list;
            }
        }
    }
}
