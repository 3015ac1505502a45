/*
 * Holds the current-work preferences in one shared instance, created on first access, with both
 * flags defaulting to true.
 */
namespace com.ibm.team.foundation.preference.data
{
    public class WorkItemPreferences
    {
        private static WorkItemPreferences instance;

        private WorkItemPreferences() { }

        public static WorkItemPreferences Instance
        {
            get
            {
                // Created lazily on the first read of Instance; later reads return the same
                // object.
                if (instance == null)
                {
                    instance = new WorkItemPreferences();
                }
                return instance;
            }
        }

        /// <summary>
        /// Both stay true until a setter changes them; nothing here persists them.
        /// </summary>
        private bool enableCurrentWork = true;
        private bool displayCurrentWork = true;

        /// <summary>
        /// Sets whether to Display Current Work
        /// </summary>
        public bool EnableCurrentWork
        {
            get { return enableCurrentWork; }
            set { enableCurrentWork = value; }
        }

        public bool DisplayCurrentWork {
            get { return displayCurrentWork; }
            set { displayCurrentWork = value; }
        }   
    }
}
