/*
 * Base type for notification sinks: subclasses implement notify, and equality and hashing depend
 * only on Id, so two notifiers of the same concrete type with the same Id count as one in sets and
 * dictionaries.
 */
using System;

namespace com.ibm.team.foundation.notificationframework {
    public abstract class Notifier {

		public string Id { get; set; }
		public string Name { get; set; }

		public abstract void notify(string eventCategoryId, string eventTypeId, string triggerId, NotificationInfo notification);
		
		public override int GetHashCode() {
			int prime = 31;
			int result = 1;
			// A null Id hashes to 31, which matches Equals treating two null Ids as equal.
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
			Notifier other = (Notifier) obj;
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
