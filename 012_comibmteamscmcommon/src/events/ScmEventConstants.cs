/*
 * Defines the category strings that tag SCM events. They share one dotted prefix and cover stream
 * creation, deletion and property changes, component add, drop, replace and creation, deliveries,
 * snapshot add and remove, and lock acquire and release.
 */
namespace com.ibm.team.scm.common.events
{
    public class ScmEventConstants
    {
        /// <summary>
        /// Compile-time constants, so they are copied into calling assemblies at build time.
        /// Changing a value needs those callers rebuilt to match.
        /// </summary>
        public const string EVENT_CATEGORY_DELETESTREAM = "com.ibm.team.scm.eventCategory.deleteStream";
        public const string EVENT_CATEGORY_STREAM_PROPERTYCHANGES = "com.ibm.team.scm.eventCategory.stream.propertyChange";
        public const string EVENT_CATEGORY_NEWSTREAM = "com.ibm.team.scm.eventCategory.newStream";
        public const string EVENT_CATEGORY_STREAM_COMPONENTADDITION = "com.ibm.team.scm.eventCategory.stream.component.add";
        public const string EVENT_CATEGORY_STREAM_COMPONENTREMOVAL = "com.ibm.team.scm.eventCategory.stream.component.drop";
        public const string EVENT_CATEGORY_STREAM_COMPONENTREPLACED = "com.ibm.team.scm.eventCategory.stream.component.replace";
        public const string EVENT_CATEGORY_STREAM_NEW_COMPONENT = "com.ibm.team.scm.eventCategory.newComponent";
        public const string EVENT_CATEGORY_DELIVERY = "com.ibm.team.scm.eventCategory.delivery";
        public const string EVENT_CATEGORY_BASELINEDELIVERY = "com.ibm.team.scm.eventCategory.baselineDelivery";
        public const string EVENT_CATEGORY_SNAPSHOT_ADD = "com.ibm.team.scm.eventCategory.stream.baselineset.add";
        public const string EVENT_CATEGORY_SNAPSHOT_REMOVE = "com.ibm.team.scm.eventCategory.stream.baselineset.remove";
        public const string EVENT_CATEGORY_LOCK_ACQUIRE = "com.ibm.team.scm.eventCategory.stream.lock.acquire";
        public const string EVENT_CATEGORY_LOCK_RELEASE = "com.ibm.team.scm.eventCategory.stream.lock.release";

    }
}
