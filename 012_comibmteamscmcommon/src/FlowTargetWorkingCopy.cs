/*
 * Holds one flow target of a workspace or stream: the repository URI, item id, name, the owner's
 * item id, and flags for default flow, current flow and stream. DisplayName recomputes its label
 * from the name, the flags and the scoped component list each time it is read, so changing
 * DefaultFlow, CurrentFlow or ScopedComponentItemIds shows up on the next read.
 */
using System.Collections.Generic;

using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.scm.common.resources;

namespace com.ibm.team.scm.common
{
	public class FlowTargetWorkingCopy
	{

        public string RepositoryUri { get; set; }
        public string ItemId { get; set; }
        public bool IsStream { get; set; }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string name;

		public string DisplayName 
        {
            get 
            {
                // The assignment of Name here is replaced at the end of the getter; the field only
                // ever keeps the last formatted string.
                displayName = Name;
                string defaultFlow = string.Empty;
                string currentFlow = string.Empty;
                string scoped = string.Empty;

                if (this.defaultFlow)
                {
                    defaultFlow = ScmCommonResources.DEFAULT_FLOW;
                }
                if (this.currentFlow)
                {
                    currentFlow = ScmCommonResources.CURRENT_FLOW;
                }
                // Any entry in the scoped list adds the scoped marker; an empty list adds nothing.
                if (ScopedComponentItemIds.Count > 0)
                {
                    scoped = ScmCommonResources.SCOPED_FLOW;
                }
                // Each unset flag passes string.Empty, so only the markers that apply appear in
                // the formatted label.
                displayName = string.Format(ScmCommonResources.FLOW_TARGET_DISPLAY_NAME, Name, scoped, defaultFlow, currentFlow);
                return displayName; 
            } 
        }

        private string displayName;

        public bool DefaultFlow
        {
            get { return this.defaultFlow; }
            set { this.defaultFlow = value; }
        }

        private bool defaultFlow;

        public bool CurrentFlow
        {
            get { return this.currentFlow; }
            set { this.currentFlow = value; }
        }

        private bool currentFlow;

		public string FlowTargetOfItemId { get; set; }


		/// <summary>
		/// Only a getter is exposed, so callers fill or clear the list in place; it is created with
		/// the object and is never null.
		/// </summary>
		public List<string> ScopedComponentItemIds 
		{ 
			get { return scopedComponentIds; } 
		}

		private List<string> scopedComponentIds = new List<string>();

		public FlowTargetWorkingCopy(string repositoryUri, string itemId, string name, string flowTargetOfItemId, bool isDefault, bool isCurrent)
		{
            RepositoryUri = repositoryUri;
            ItemId = itemId;
			Name = name;
			FlowTargetOfItemId = flowTargetOfItemId;
			DefaultFlow = isDefault;
			CurrentFlow = isCurrent;
		}

        /// <summary>
        /// Leaves Name null and both flags false; string.Format renders the null Name as empty
        /// text, so DisplayName still works.
        /// </summary>
        public FlowTargetWorkingCopy(string repositoryUri, string itemId)
        {
            RepositoryUri = repositoryUri;
            ItemId = itemId;
        }
	}
}
