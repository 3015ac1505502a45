/*
 * Holds a two-level catalog of notification categories and their event types, keyed by string ids.
 * An EventType registers itself with its category when it is constructed, so creating one is how a
 * category gains types. merge folds another category's name, image and types into this one,
 * duplicate rebuilds a copy through the same self-registration, and isIdenticalTo compares
 * content. Equality and hashing use only ids, so separate instances with matching ids are
 * interchangeable as keys.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.notificationframework;

namespace com.ibm.team.foundation.notificationframework.internalimpl{
    public class EventCategory {
		private const string MEMENTO_EVENTTYPE = "eventtype";
		private const string PREF_IMAGEURL = "imageUrl"; //$NON-NLS-1$
		private const string PREF_NAME = "name"; //$NON-NLS-1$
        private const string PREF_ID = "id"; //$NON-NLS-1$
        
		/// <summary>
		/// Keyed by EventType.Id; each stored value's Category equals this category.
		/// </summary>
		private Dictionary<string, EventType> fEventTypes;

		public EventCategory(string id, string name) {
			Id = id;
			Name = name == null ? id : name; //No name => use id as name
			fEventTypes = new Dictionary<string, EventType>();
		}
		
		public string Id { get; private set; }
		public string Name { get; private set; }
		public Uri ImageUrl { get; set; }

		public void addEventType(EventType type) {
			// Types owned by another category, or already present (EventType equality is category
			// plus Id), are skipped silently, so a repeated id never reaches Add.
			if (Equals(type.Category) && !fEventTypes.ContainsValue(type)) {
				fEventTypes.Add(type.Id,type);
			}
		}

		public EventType[] getEventTypes() {
			EventType[] result = new EventType[fEventTypes.Count]; 
			fEventTypes.Values.CopyTo(result, 0);
			return result;
		}

		public bool hasTypes() {
			return fEventTypes.Count > 0;
		}
		
		public EventType getEventType(string id) {
			// Throws KeyNotFoundException for an unknown id; call contains first when the id may
			// be absent.
			return fEventTypes[id];
		}

		public bool contains(string id) {
			return fEventTypes.ContainsKey(id);
		}
		
		public void merge(EventCategory category) {
			if (Id.Equals(category.Id)) {
				// Name and ImageUrl are overwritten even when the incoming ImageUrl is null; a
				// category with a different Id is ignored entirely.
				Name = category.Name;
				ImageUrl = category.ImageUrl;
				foreach (EventType eventType in category.getEventTypes()) {
					if (fEventTypes.ContainsKey(eventType.Id)){
						fEventTypes[eventType.Id].merge(eventType);
					} else {
						// The incoming object is stored as it is, with its Category still pointing
						// at the other instance; because categories compare by Id, it still equals
						// this one.
						fEventTypes.Add(eventType.Id, eventType);
					}
				}
			}
		}
		
		public EventCategory duplicate() {
			EventCategory category = new EventCategory(Id, Name);
			category.ImageUrl = ImageUrl;
			foreach (EventType eventType in fEventTypes.Values) {
				// The new EventType adds itself to the copy through its constructor, so the
				// returned value is not needed.
				eventType.duplicate(category);	
			}
			return category;
		}
		
		public bool isIdenticalTo(EventCategory category) {
			if (!Id.Equals(category.Id)) {
				return false;
			}
			if (!Name.Equals(category.Name)) {
				return false;
			}
			if (ImageUrl == null) {
				if (category.ImageUrl != null) {
					return false;
				}
			} else if (!ImageUrl.Equals(category.ImageUrl)) {
				return false;
			}
			// Only the argument's types are checked against this category; types present only here
			// do not affect the result.
			foreach (EventType eventType in category.getEventTypes()) {
				if (fEventTypes.ContainsKey(eventType.Id)){
					bool identical = fEventTypes[eventType.Id].IsIdenticalTo(eventType);
					if (!identical) {
						return false;
					}
				} else {
					return false;
				}
			}
			return true;
		}

		public override bool Equals(Object obj) {
			if (this == obj) {
				return true;
			}
			if (obj == null) {
				return false;
			}
			if (GetType() != obj.GetType()) {
				return false;
			}
			EventCategory other = (EventCategory) obj;
			if (Id == null) {
				if (other.Id != null) {
					return false;
				}
			} else if (!Id.Equals(other.Id)) {
				return false;
			}
			return true;
		}

		public override int GetHashCode() {
			int prime = 31;
			int result = 1;
			result = prime * result + ((Id == null) ? 0 : Id.GetHashCode());
			return result;
		}
	}

    /// <summary>
    /// Event type within a category, identified by the pair of category Id and its own Id.
    /// </summary>
    public class EventType {
		private const string PREF_NAME = "name"; //$NON-NLS-1$
		private const string PREF_ID = "id"; //$NON-NLS-1$
        private readonly EventCategory fCategory;
        public EventCategory Category { get { return fCategory; } }

        public string Id { get; private set; }
        public string Name { get; private set; }
		
		public EventType(EventCategory category, string id, string name) {
			this.fCategory = category;
			Id = id;
			Name = name == null ? id : name;//No name => use id as name
            // Registration happens as a side effect of construction; fields are assigned first
            // because addEventType reads Category and Id.
            fCategory.addEventType(this);
		}
		
		public void merge(EventType eventType) {
			if (Id.Equals(eventType.Id) && fCategory.Equals(eventType.fCategory)) {
				Name = eventType.Name;
			}
		}
	
		public bool IsIdenticalTo(EventType eventType) {
			if (!Id.Equals(eventType.Id) || !fCategory.Equals(eventType.Category)) {
				return false;
			}
			if (!Name.Equals(eventType.Name)) {
				return false;
			}
			return true;
		}
		
		public EventType duplicate(EventCategory category) {
			return new EventType(category,Id,Name);
		}

		
		public override int GetHashCode() {
			int prime = 31;
			int result = 1;
			// For example, with category hash c and id hash i the result is 31*(31+c)+i.
			result = prime * result
					+ ((fCategory == null) ? 0 : fCategory.GetHashCode());
			result = prime * result + ((Id == null) ? 0 : Id.GetHashCode());
			return result;
		}

		public override bool Equals(Object obj) {
			if (this == obj) {
				return true;
			}
			if (obj == null) {
				return false;
			}
			if (GetType() != obj.GetType()) {
				return false;
			}
			EventType other = (EventType) obj;
			if (fCategory == null) {
				if (other.fCategory != null) {
					return false;
				}
			} else if (!fCategory.Equals(other.fCategory)) {
				return false;
			}
			if (Id == null) {
				if (other.Id != null) {
					return false;
				}
			} else if (!Id.Equals(other.Id)) {
				return false;
			}
			return true;
		}

    }
}
