using System;

using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.wizards.queryparameter
{
    /// <summary>
    /// A wrapper for UIItemDTO objects so we can display them in a WPF widget
    /// </summary>
    public class QueryParameterListItem
    {
	    public QueryParameterListItem() {		
	    }
		
	    /// <summary>
	    /// Copies the visible fields of the DTO. IconUrl is not set from it and stays null.
	    /// </summary>
	    public QueryParameterListItem(UIItemDTO dto) {
		    Label = dto.Label;
		    Id = dto.Id;
		    ItemType = dto.ItemType;
		    Arguments = dto.Arguments;
		    IsArchived = dto.IsArchived;
            Name = dto.Name;
	    }
        /// <summary>
        /// The display string
        /// </summary>
        public String Label { get; set; }
        /// <summary>
        /// The icon url, if any
        /// </summary>
        public Uri IconUrl { get; set; }
        /// <summary>
        /// The search id
        /// </summary>
        public String Id { get; set; }
        /// <summary>
        /// The real type of the object being returned
        /// </summary>
        public String ItemType { get; set; }
        /// <summary>
        /// Extra arguments informing the curator how to locate the actual object so they can return it on-demand
        /// </summary>
        public String Arguments { get; set; }
        /// <summary>
        /// Whether or not the item is archived
        /// </summary>
        public Boolean IsArchived { get; set; }
        /// <summary>
        /// The name
        /// </summary>
        public String Name { get; set; }

    }
}
